/*
 * Sets a full-screen resolution 720 pixels wide that keeps the screen's aspect ratio; 1080x1920
 * gives 720x1280.
 */
using UnityEngine;

public class Initializer : MonoBehaviour {

	// Use this for initialization
	void Start () {
        float w_width = Screen.width;
        float w_height = Screen.height;

        Screen.SetResolution(720, (int)(720f * w_height / w_width), true);
	}
}
