/*
 * Shows a fixed text on a shared TutorialTextBox while the player is inside this trigger and hides
 * it when they leave.
 */
using UnityEngine;

public class TutorialTextSetter : MonoBehaviour
{
    private float fadeSpeed;
    private float time;

    [SerializeField] TutorialTextBox TTB;
    [SerializeField] string text;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            // Entering again during a hide reverses the fade from its current point.
            TTB.ShowBox(text);
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            TTB.HideBox();
        }
    }
}
