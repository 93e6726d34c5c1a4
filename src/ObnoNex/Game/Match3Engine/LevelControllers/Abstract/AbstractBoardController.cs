using UnityEngine;

/// <summary>
/// A controller of a board's mechanics (spawners, regenerators, battle, tutorials...). The board
/// calls InitComponentPreLevel on every controller, then its goals are set up, then InitComponent.
/// </summary>
public abstract class AbstractBoardController : MonoBehaviour
{
	public virtual void InitComponentPreLevel()
	{
	}

	public virtual void InitComponent()
	{
	}
}
