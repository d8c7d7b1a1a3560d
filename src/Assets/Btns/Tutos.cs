/*
 * Brightens its texts to a light grey, and sets the From preference to 0 before opening the levels
 * menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Tutos : MonoBehaviour
{
    public Text[] txts;

    public void TxtBright()
    {
        for (int i = 0; i < txts.Length; i++)
        {
            txts[i].color = new Color32(200, 200, 200, 255);
        }
    }

    public void MainM()
    {
        PlayerPrefs.SetInt("From", 0);
        SceneManager.LoadScene("Lvls", LoadSceneMode.Single);
    }
}
