/*
 * Board controller whose InitComponent instantiates the tutorial prefab and calls LoadTutorial on
 * its AbstractTutorial component. The prefab must carry that component.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

public class TutorialController : AbstractBoardController
{
	public GameObject tutorial;
	#region AbstractBoardController implementation
	public override void InitComponent ()
	{
		GameObject itemToInstantiate = null;
			
			itemToInstantiate = GameObject.Instantiate(tutorial) as GameObject;

			AbstractTutorial tutorialInstantiated = itemToInstantiate.GetComponent<AbstractTutorial>();
				tutorialInstantiated.LoadTutorial();
	}

	#endregion
}
