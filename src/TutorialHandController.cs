/*
 * Lets a tutorial helper hand stop itself when clicked. With handStopAfterTouch off, its collider
 * is disabled, so clicks never register.
 */
using UnityEngine;

public class TutorialHandController : MonoBehaviour 
{
	public bool handStopAfterTouch;

	void Awake()
	{
		if( !handStopAfterTouch )
		{
			Collider collider = GetComponent<Collider>();
			if( collider != null )
			{
				collider.enabled = false;
			}
		}
	}

	void OnMouseDown()
	{
		TutorialBoardController.Instance.AutoStopHelperHand();
	}
}
