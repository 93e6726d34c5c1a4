using System.Collections;
using UnityEngine;

public abstract class AbstractTutorialTrigger : MonoBehaviour
{
	#region Editable vars
	public GameObject tutorial;
    public float delayTime;
    public TutorialTriggerController triggerController;

	#endregion

	private AbstractTutorial abstractTutorial;

	public abstract void Prepare();
	public abstract void Release();

	public abstract bool IsTimeToLaunch();

	#region tutorial State machine
	/// <summary>
	/// The tutorial prefab is instantiated after delayTime seconds, not immediately.
	/// </summary>
	public void LaunchTutorial()
	{
		StartCoroutine(_LaunchTutorial());
	}

	/// <summary>
	/// True if the tutorial is finished.
	/// </summary>
	/// <returns><c>true</c>, if finished was ised, <c>false</c> otherwise.</returns>
	public bool IsFinished()
	{
		// Stays false during the delay, before the tutorial exists, so the controller keeps
		// waiting.
		if (abstractTutorial == null)
		{
			return false;
		}

		return abstractTutorial.IsFinished();
	}
	#endregion

	#region coroutines
	/// <summary>
	/// Launchs the tutorial.
	/// </summary>
	/// <returns>The launch tutorial.</returns>
	private IEnumerator _LaunchTutorial()
	{
		// With delayTime at zero, WaitForSeconds still yields, so launching takes at least one
		// frame.
		yield return new WaitForSeconds(delayTime);

		GameObject tut = null;

		tut = Instantiate(tutorial);

		abstractTutorial = tut.GetComponent<AbstractTutorial>();
		abstractTutorial.LaunchTutorial();
	}
	#endregion
}
