/*
 * Keeps the attached GameObject alive across scene loads.
 */
using UnityEngine;

public class DontDest : MonoBehaviour {


    void Start () {
        DontDestroyOnLoad(gameObject);
    }
}
