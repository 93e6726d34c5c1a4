/*
 * Keeps this object alive across scene loads by marking it in Awake.
 */
using UnityEngine;

public class TestDontDestroy : MonoBehaviour {

	void Awake () {

		DontDestroyOnLoad(transform.gameObject);
		
	}
}
