/*
 * Holds the levels menu's level buttons and makes every one of them pressable.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMan : MonoBehaviour
{
    public Button[] lvlButtons;

    public void UnlockAll()
    {
        for (int i = 0; i < lvlButtons.Length; i++)
        {
            lvlButtons[i].interactable = true;
        }
    }
}
