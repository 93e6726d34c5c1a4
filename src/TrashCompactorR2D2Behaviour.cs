/*
 * Drives an animated character and an idle-sound timer on the trash compactor board. Awake queues
 * DoEnterR2 among the actions the game logic runs before the objective panel, and EndDoEnterR2
 * reports that one such action has finished. After Start, the character reacts with animator
 * triggers to destroyed tiles of its color and to winning.
 */
using UnityEngine;
using System.Collections;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ObnoNex.Game.Match3Engine.GameFlow;
using ElmeNex.Core.Utils;

public class TrashCompactorR2D2Behaviour : MonoBehaviour
{
	public Animator myAnimator;
	public int myTileColor;
	public AudioClip[] r2Idle;
	public AudioClip[] r2Operating;

	protected AudioSource currentAudioSource;
	public float secondsBetweenIdleSounds = 3f;
	float lastTimeIdleSound = 0f;

	void Reset()
	{
		this.myAnimator = GetComponent<Animator>();
	}
	
	void Awake()
	{
		Singleton<SWGame>.Instance.Logic.AddActionBeforeObjectivePanel( DoEnterR2 );
	}
	
	void Start()
	{
		Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
		Match3Logic.OnWinGame += HandleOnWinGame;
		StartCoroutine( PlayIdleSound() );
	}

	/// <summary>
	/// Wakes every 3.5 s and stamps lastTimeIdleSound when no audio is playing and the gap has
	/// passed, then starts a fresh copy of itself; StopAllCoroutines in OnDestroy ends the chain.
	/// </summary>
	IEnumerator PlayIdleSound() {
		yield return new WaitForSeconds( 3.5f );
		if (currentAudioSource == null || ( currentAudioSource != null && !currentAudioSource.isPlaying ) ) {
			if( Time.timeSinceLevelLoad - lastTimeIdleSound > secondsBetweenIdleSounds ) {
				lastTimeIdleSound = Time.timeSinceLevelLoad;
			}
		}
		StartCoroutine( PlayIdleSound() );
	}
	
	void OnDestroy()
	{
		StopAllCoroutines();
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
		Match3Logic.OnWinGame -= HandleOnWinGame;
	}
	
	public bool DoEnterR2()
	{
		myAnimator.SetTrigger("Enter");
		return false;
	}
	
	public void EndDoEnterR2()
	{
		Singleton<SWGame>.Instance.Logic.FinishOneActionBeforeObjectivePanel();
	}
	
	/// <summary>
	/// Only destroyed tiles whose tileColor equals myTileColor trigger Happy Hacking.
	/// </summary>
	void HandleOnAnyTileDestroyed(AbstractTile tile)
	{
		if( tile.tileColor == myTileColor )
		{
			myAnimator.SetTrigger("Happy Hacking");
		}
	}
	
	void HandleOnWinGame()
	{
		myAnimator.SetTrigger("Very Happy");
	}
}
