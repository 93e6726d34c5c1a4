/*
 * Base for trail behaviours that run a move coroutine from origin to destination, stopped when
 * destroyed.
 */
using UnityEngine;
using System.Collections;

public abstract class AbstractTrail : MonoBehaviour {
	
	public abstract IEnumerator MoveTrail (Transform origin, Transform destination, float t, params object[] parameters);

	protected virtual void OnDestroy(){
		StopAllCoroutines ();
	}

}
