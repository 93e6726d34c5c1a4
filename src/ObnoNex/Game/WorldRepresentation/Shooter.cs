/*
 * Fires one shot: instantiates the shot prefab at the cannon's position and hands cannon, target
 * and speed to its SelfMoveShotController.
 */
using UnityEngine;
namespace ObnoNex.Game.WorldRepresentation{
	public class Shooter : MonoBehaviour {
		
		public GameObject shotPrefab;
		public float speed; 
		public Transform cannon;
		public Transform target;
		
		public void Shoot()
		{
			GameObject go = (GameObject)GameObject.Instantiate(shotPrefab);
			go.transform.position = cannon.position;
			go.GetComponent<SelfMoveShotController>().StartMovingToTarget(cannon , target , speed);
		}
	}
}
