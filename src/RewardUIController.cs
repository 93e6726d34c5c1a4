/*
 * Base for reward UI items, with an empty move hook and a delayed self-destroy.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class RewardUIController : MonoBehaviour {

	public virtual void MoveItemToDestination() { }

	protected IEnumerator DestroyThis(float destroyTime)
	{
		yield return new WaitForSeconds(destroyTime);
		Destroy(gameObject);
	}
}
