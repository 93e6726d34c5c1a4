/*
 * Keeps a pool of tip kinds that may still be shown and loads tip prefabs from Resources by enum
 * name. InitComponent fills the pool with every TipsEnum value and hooks scene unloads, which
 * refill it unless the scene is in the configured ignore list. DisableTip removes a kind, and
 * GetValidTip picks a remaining one at random. InitComponent must run first, because the pool is
 * null until then.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ElmeNex.Core.Utils;
using UnityEngine.SceneManagement;

public class TipsController : MonoBehaviour
{
	public enum TipsEnum
	{
		Match4Horizontal,
		Match4Vertical,
		Match6,
		MatchL,
		MatchSquare,
		MatchT
	}

	private List<TipsEnum> validTips;

	public void InitComponent()
	{
		ResetTips();

		SceneManager.sceneUnloaded += new UnityEngine.Events.UnityAction<Scene>(SceneManager_sceneUnloaded);
	}

	public void OnDestroy()
	{
		// A new delegate over the same method compares equal, so this removes the one added in
		// InitComponent.
		SceneManager.sceneUnloaded -= new UnityEngine.Events.UnityAction<Scene>(SceneManager_sceneUnloaded);
	}

	private void SceneManager_sceneUnloaded(Scene scene)
	{
		if (!Singleton<ObnoNex.AppManager.DordaTo>.IsInstanceValid || 
			Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration == null ||
			Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.settings == null ||
			Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.settings.Tips == null ||
			Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.settings.Tips.scenesToIgnoreReset == null)
		{
			// If any part of the configuration chain is missing, the tips are left as they are
			// rather than reset.
			return;
		}

		if (Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.settings.Tips.scenesToIgnoreReset.Contains(scene.name))
		{
			return;
		}

		ResetTips();
	}

	public void ResetTips()
	{
		validTips = System.Enum.GetValues(typeof(TipsEnum)).Cast<TipsEnum>().ToList();
	}

	public void DisableTip(TipsEnum tip)
	{
		validTips.Remove(tip);
	}

	public GameObject GetTip(TipsEnum tip)
	{
		return Resources.Load("Game/Tips/"+tip.ToString()) as GameObject;
	}

	public GameObject GetValidTip()
	{
		if (validTips.Count == 0)
		{
			return null;
		}
		// The int overload's upper bound is exclusive, so with 3 tips left this returns 0, 1 or 2.
		int rand = Random.Range(0, validTips.Count);
		return Resources.Load("Game/Tips/" + validTips[rand].ToString()) as GameObject;
	}
}
