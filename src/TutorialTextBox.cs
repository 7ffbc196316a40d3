/*
 * Animates a text box in and out. ShowBox sets the text and eases time up to 1 over one second,
 * and HideBox eases it back to 0. Each frame in between, the box is scaled, tinted and faded from
 * that value.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialTextBox : MonoBehaviour
{
    [SerializeField] Text textBox;
    [SerializeField] Color Color;
    RectTransform RT;
    Image image;
    float fadeSpeed;
    float time;
    private void Awake()
    {
        image = GetComponent<Image>();
        RT = GetComponent<RectTransform>();
    }

    public void ShowBox(string Text)
    {
        textBox.text = Text;
        fadeSpeed = 1;
    }

    public void HideBox()
    {
        fadeSpeed = -1;
    }

    private void Update()
    {
        if(fadeSpeed != 0)
        {
            time += Time.deltaTime * fadeSpeed;
            if(time > 1)
            {
                time = 1;
                fadeSpeed = 0;
            }
            if(time < 0)
            {
                time = 0;
                fadeSpeed = 0;
            }
            float t = EaseCalc.EaseInOut(time);
            // Width shrinks from 1.2 to 1 as height grows from 0 to 1. For example, t = 0.5 gives
            // a scale of (1.1, 0.5).
            float e = 1f + ((1f - t) * 0.2f);

            RT.localScale = new Vector3(e, t, 1);
            image.color = Color.white * t;
            textBox.color = Color * t;
        }
    }
}
