/*
 * Sets a dark background on the attached camera and brightens the Tutos text when PlayerPrefs
 * "Dark" is 1, and sends every Escape key press to Tutos.MainM.
 */
using UnityEngine;

public class Escape : MonoBehaviour {
    public Tutos tts;
    Camera cam;

    // Use this for initialization
    void Start () {
        cam = GetComponent<Camera>();

        if (PlayerPrefs.GetInt("Dark") == 1)
        {
            cam.backgroundColor = new Color32(47, 47, 47, 255);
            tts.TxtBright();
        }
    }
	
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            tts.MainM();
        }
    }
}
