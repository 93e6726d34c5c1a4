/*
 * Each time the object is enabled, hides the idle and exploded wall objects and shows the
 * explosion object.
 */
using UnityEngine;

public class WallExplosionController : MonoBehaviour
{
	public GameObject wallIdle;
	public GameObject wallExplosion;
	public GameObject wallExploded;
	void OnEnable()
	{
		wallIdle.SetActive(false);
		//Play Wall Explosion
		wallExploded.SetActive(false);
		wallExplosion.SetActive(true);
	}

}
