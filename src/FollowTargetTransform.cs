/*
 * Keeps this object at a fixed offset from another Transform, captured once from where both start,
 * and can pin its world rotation to the angles it had in Awake. The offset is set in Awake if a
 * target is already assigned, or later by ManualInitComponent; until then LateUpdate returns
 * early.
 */
using ObnoNex.Game;
using UnityEngine;

public class FollowTargetTransform : MonoBehaviour
{
	#region Pblic Properties

	public Transform toFollowTransform;
	public bool isInmuneToRotations = false;
	#endregion

	#region Private Fields

	private float x, y, z;
	private float xRot, yRot, zRot;
	private bool isOffsetCalculated;

	#endregion // Private Fields

	#region MonoBehaviour

	private void Awake()
	{
		this.isOffsetCalculated = false;

		if(this.toFollowTransform != null)
		{
			this.CalculateOffsets();
		}

		xRot = this.transform.eulerAngles.x;
		yRot = this.transform.eulerAngles.y;
		zRot = this.transform.eulerAngles.z;
	}

	private void LateUpdate()
	{
		//Skip update if offset mot calculated
		if(!this.isOffsetCalculated)
		{
			return;
		}

		if(toFollowTransform != null)
		{
			this.transform.position = new Vector3(
				this.toFollowTransform.position.x + x, this.toFollowTransform.position.y + y, this.toFollowTransform.position.z + z);
		}

		if(this.isInmuneToRotations)
		{
			this.transform.eulerAngles = new Vector3(xRot, yRot, zRot);
		}
	}

	private void OnDestroy()
	{
		this.StopAllCoroutines();
	}

	#endregion  // MonoBehaviour

	public void ManualInitComponent(Transform _toFollowTransform)
	{
		this.toFollowTransform = _toFollowTransform;
		this.CalculateOffsets();
	}

	private void CalculateOffsets()
	{
		// Negating target minus self gives self minus target: a target at x 5 and this object at x
		// 7 store 2, so LateUpdate places it at 7 again.
		x = (this.toFollowTransform.position.x - this.transform.position.x) * -1;
		y = (this.toFollowTransform.position.y - this.transform.position.y) * -1;
		z = (this.toFollowTransform.position.z - this.transform.position.z) * -1;

		this.isOffsetCalculated = true;
	}
}
