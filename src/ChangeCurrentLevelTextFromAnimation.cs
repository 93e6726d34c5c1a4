/*
 * Forwards two calls to the nearest CharacterProgressWindowConfigurator in its parents, found once
 * in Awake; if none is found, both public methods do nothing.
 */
using ObnoNex.UI.PopUps;
using UnityEngine;

public class ChangeCurrentLevelTextFromAnimation : MonoBehaviour
{
	private CharacterProgressWindowConfigurator characterProgressWindowConfigurator;

	private void Awake()
	{
		// The search includes this GameObject itself, and runs only once, so a configurator added
		// to the hierarchy later is never picked up.
		characterProgressWindowConfigurator = GetComponentInParent<CharacterProgressWindowConfigurator>();
	}

	public void ChangeCurrentLevelText()
	{
		if (characterProgressWindowConfigurator != null)
		{
			characterProgressWindowConfigurator.ChangeCurrentLevelText();
		}
	}

	public void BarAnimationsFinished()
	{
		if (characterProgressWindowConfigurator != null)
		{
			characterProgressWindowConfigurator.BarAnimationsFinished();
		}
	}
}
