using UnityEngine;

/// <summary>
/// Start and Update are empty, so this component does nothing when attached.
/// </summary>
public class GoogleDocUpdateLocalization : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
