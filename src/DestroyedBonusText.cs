/*
 * Plays a short bonus banner each time OnDestroyedAllEnemies is called: a sound, then two child
 * pieces split apart, then they fade out while sliding further apart. Start hides both images and
 * records the starting positions of the second and third RectTransforms found, and the animation
 * offsets from those positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class DestroyedBonusText : MonoBehaviour
{
    Image[] image;
    RectTransform[] transforms;

    Color initialColor;
    Color hiddenColor;

    float time;

    Vector3[] InitialPosis = new Vector3[]{Vector3.zero, Vector3.zero};

    [SerializeField]
    AudioClip clip;

    // Start is called before the first frame update
    void Start()
    {
        image = GetComponentsInChildren<Image>();
        transforms = GetComponentsInChildren<RectTransform>();

        InitialPosis[0] = transforms[1].position;
        InitialPosis[1] = transforms[2].position;

        // Starts above 2.1 so Update stays idle until OnDestroyedAllEnemies resets it to 0.
        time = 3;

        initialColor = image[0].color;
        hiddenColor = new Color(initialColor.r, initialColor.g, initialColor.b, 0f);
        image[0].color = hiddenColor;
        image[1].color = hiddenColor;
    }

    // Update is called once per frame
    void Update()
    {
        if (time < 2.1f)
        {
            time += Time.deltaTime;
            if (time > 0.7f && time < 0.8f)
            {
                // Between 0.7 and 0.8 s each piece slides up to 0.3 units per axis, which is the
                // offset the fade phase starts from.
                transforms[1].position = InitialPosis[0] + new Vector3(1, 1, 0) * (time - 0.7f) * 3;
                transforms[2].position = InitialPosis[1] + new Vector3(1, 1, 0) * (time - 0.7f) * -3;
            }

            if (time > 1.1f)
            {
                // Cubic ease: t is 0.375 at 1.6 s and 3 at 2.1 s; Color.Lerp clamps at 1, so the
                // pieces are transparent from about 1.79 s while they keep moving.
                float t = (time - 1.1f) * (time - 1.1f) * (time - 1.1f) * 3;
                image[0].color = Color.Lerp(initialColor, hiddenColor, t);
                image[1].color = Color.Lerp(initialColor, hiddenColor, t);
                transforms[1].position = InitialPosis[0] + new Vector3(0.3f, 0.3f) + new Vector3(1, 1, 0) * t;
                transforms[2].position = InitialPosis[1] - new Vector3(0.3f, 0.3f) - new Vector3(1, 1, 0) * t;
            }
        }
    }

    public void OnDestroyedAllEnemies()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clip);
        time = 0;
        image[0].color = initialColor;
        image[1].color = initialColor;
        transforms[1].position = InitialPosis[0];
        transforms[2].position = InitialPosis[1];
    }
}
