/*
 * Base for per-character animation controllers. It finds the child Animator lazily and reads
 * values from the owning character's shared key/value store. It also loads and spawns board
 * effects from Resources and can finish the character's current action from animation code.
 * AnimatorMethod is an empty attribute that marks such methods in subclasses.
 */
using System;
using UnityEngine;
using ObnoNex.Utils;

public class AnimatorMethod : Attribute
{
}

public class CharacterAnimator : CharacterController {

	#region CONST PARAMEPTERS

	const string defaultLayer = "FirstLayer";
	#endregion

	#region PUBLIC PARAMEPTERS
	public Transform UITransform;
	public Transform characterTranform;
	public Transform spawnTransform;

	public Vector2 sizeOnBoard = new Vector2(1, 1);
	#endregion
	#region PRIVATE PARAMATERS
	Animator myAnimator;
	#endregion

	#region GETTERS AND SETTERS

	public Animator MyAnimator
	{
		get
		{
			// Cached after the first lookup that finds one; while no child Animator exists, each
			// access searches again.
			if (myAnimator == null)
			{
				myAnimator = GetComponentInChildren<Animator>();
			}

			return myAnimator;
		}
	}

	protected T GetTemporalData<T>(string key, T defaultValue = default(T))
	{
		// Falls back to defaultValue when any link in the chain is missing or the stored value is
		// null.
		var actionData = MyCharacter != null && MyCharacter.Actions != null && MyCharacter.Actions.LogicData != null && MyCharacter.Actions.LogicData.ContainsKey(key)
			? MyCharacter.Actions.LogicData[key]
			: null;
		T value = actionData != null ? (T)actionData : defaultValue;
		return value;
	}


	protected T GetTemporalData<T>(AbstractAction.AbstractActionData.ActionKey boardKey, T defaultValue = default(T))
	{
		// Turns the enum key into its string form and reads that.
		string key =  AbstractAction.GetKeyString(boardKey);
		return GetTemporalData(key, defaultValue);
	}

	protected BoardEffect InstantiateBoardEffect(string effectPrefabName, bool activated = true)
	{
		BoardEffect boardEffect = null;

		if (!String.IsNullOrEmpty(effectPrefabName))
		{
			// Returns null for an empty name, a missing resource or a prefab without BoardEffect;
			// in that last case the instance is still created.
			GameObject boardEffectPrefab = (GameObject) Resources.Load(effectPrefabName);
			if (boardEffectPrefab != null)
			{
				boardEffect = Instantiate(boardEffectPrefab).GetComponent<BoardEffect>();
				if (boardEffect != null)
				{
					boardEffect.gameObject.SetActive(activated);
				}
			}

		}

		return boardEffect;
	}

	/// <summary>
	/// Assumes the character has a current action; throws if there is none.
	/// </summary>
	protected void RaiseManualFinish()
	{
		MyCharacter.Actions.CurrentAction.RaiseOnFinishAction();
	}
	#endregion
}
