/*
 * Carries its GameObject across scene loads, then destroys it two seconds after Start.
 */
using UnityEngine;

public class DontDoDest : MonoBehaviour {

	void Start () {
        DontDestroyOnLoad(gameObject);
        
        Destroy(gameObject, 2f);
	}
}
