/*
 * Animates a wall through an Animator float that moves step by step toward a clamped limit each
 * time OnWallShouldMove is raised. Step sizes, start and limit come from the WallConfig matching
 * the current aspect ratio. Each move sets a target that Update approaches frame by frame, shaking
 * the two garbage animators until the target is reached; the component then disables itself.
 * Showing the objective panel, or a move while no character voice plays, advances a cyclic voice
 * index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.Audio;
using ObnoNex.Game.Match3Engine.LevelControllers;


public class WallController : MonoBehaviour {
	[System.Serializable]
	 public struct WallConfig {
		public CustomAspectRatio.Type aspectRatio;
		[Range(0,.5f)]
		public float wallIncrement;
		[Range(0,.5f)]
		public float firstWallIncrement;
		[Range(0,1)]
		public float firstStep;
		[Range(0,1)]
		public float lastStep;
	}

	protected Animator myAnimator;

	protected float targetValue;

	protected float currentValue;

	public bool linearMovement = true;
	public float speed = 5;

	protected int lastPlayed=-1;

	public Animator leftGarbageAnimator;
	public Animator rightGarbageAnimator;

	public Animator lukeAnimator;
	public Animator chewieAnimator;
	public Animator hanAnimator;
	public Animator leiaAnimator;

	public AudioClip moveWallSound;
	public AudioClip breakRowSound;

	public AudioClip[] characterVoices;

	protected float wallCurrentPosition;

	public List<WallConfig> wallConfigs;
	public WallConfig myWallConfig;

	protected AudioSource currentWallAudioSource;
	protected AudioSource currentCharacterAudioSource;

	bool firstStep;

	/// <summary>
	/// The editor's Reset caches the Animator, and Start fetches it again if the field is still
	/// empty.
	/// </summary>
	void Reset(){
		myAnimator = GetComponent<Animator>();
	}

	void Start () {
		if(myAnimator == null){
			myAnimator = GetComponent<Animator>();
		}
		LoadWallConfig();
		ForceSetPosition(myWallConfig.firstStep);
		ObnoNex.Game.Match3Engine.LevelControllers.TrashCompactorBoardController.OnWallShouldMove+=HandleOnWallShouldMove;
		Match3Logic.OnShowObjectivePanel += HandleOnShowObjectiveMatch3Engine;
	}
	
	/// <summary>
	/// Picks the first config whose aspect ratio matches, otherwise the first in the list. An empty
	/// list throws here.
	/// </summary>
	void LoadWallConfig(){
		CustomAspectRatio.Type current=CustomAspectRatio.GetCurrent();
		for (int i = 0; i < wallConfigs.Count; i++) {
			if(wallConfigs[i].aspectRatio==current){
				myWallConfig=wallConfigs[i];
				return;
			}
		}
		myWallConfig=wallConfigs[0];
	}

	void HandleOnShowObjectiveMatch3Engine(){
		StartCoroutine(DelayedPlayVoice(5));
	}

	/// <summary>
	/// Advances lastPlayed through characterVoices and wraps to 0. Starting from -1, the first call
	/// selects 0.
	/// </summary>
	IEnumerator DelayedPlayVoice(float seconds){
		yield return new WaitForSeconds(seconds);
		int nextOne = lastPlayed + 1;
		if( nextOne >= characterVoices.Length )
			nextOne = 0;
		lastPlayed = nextOne;
	}

	void OnDestroy(){
		Match3Logic.OnShowObjectivePanel -= HandleOnShowObjectiveMatch3Engine;
		ObnoNex.Game.Match3Engine.LevelControllers.TrashCompactorBoardController.OnWallShouldMove-=HandleOnWallShouldMove;
	}

	/// <summary>
	/// The first move adds firstWallIncrement and later moves add wallIncrement, clamped to
	/// 0..lastStep. With firstStep 0.1, firstWallIncrement 0.2, wallIncrement 0.1 and lastStep 0.5,
	/// the positions go 0.1, 0.3, 0.4, 0.5, 0.5.
	/// </summary>
	void HandleOnWallShouldMove (int turn)
	{

		if(!firstStep){
			wallCurrentPosition = Mathf.Clamp(myWallConfig.firstWallIncrement + wallCurrentPosition, 0, myWallConfig.lastStep);
			firstStep=true;
		}
		else{
			wallCurrentPosition = Mathf.Clamp(myWallConfig.wallIncrement + wallCurrentPosition, 0, myWallConfig.lastStep);
		}
		MoveTo(wallCurrentPosition);
	}

	void Update () {
		// Linear mode steps by speed times deltaTime, and the clamp stops overshoot. At speed 5
		// and deltaTime 0.02 the step is 0.1, so from 0.3 a target of 0.35 is reached in one
		// frame. Otherwise Lerp closes a speed-times-deltaTime fraction of the gap each frame.
		if (linearMovement) {
			if(currentValue<targetValue){
				currentValue = Mathf.Clamp (currentValue + (speed * Time.deltaTime), currentValue, targetValue);
			}
			else{
				currentValue = Mathf.Clamp (currentValue - (speed * Time.deltaTime), targetValue, currentValue);
			}
		} else {
			currentValue = Mathf.Lerp (currentValue, targetValue, (speed * Time.deltaTime));
		}
		
		SetPosition(currentValue);

		// Disabling the component stops Update until MoveTo enables it again.
		if (Mathf.Approximately (currentValue, targetValue)) {
			enabled = false;
			leftGarbageAnimator.SetBool("Shaking", false);
			rightGarbageAnimator.SetBool("Shaking", false);
		}
	}

	public void MoveTo(float value){
		enabled = true;
		targetValue = value;
		leftGarbageAnimator.SetBool("Shaking", true);
		rightGarbageAnimator.SetBool("Shaking", true);
		lukeAnimator.SetTrigger("Move");
		chewieAnimator.SetTrigger("Move");
		hanAnimator.SetTrigger("Move");
		leiaAnimator.SetTrigger("Move");

		if( currentCharacterAudioSource == null || ( currentCharacterAudioSource != null && !currentCharacterAudioSource.isPlaying ) ){
			StartCoroutine(DelayedPlayVoice(0));
		}
	}

	void ForceSetPosition(float value){
		wallCurrentPosition = value;
		targetValue = value;
		currentValue = value;
		SetPosition(value);
	}

	void SetPosition (float value) {
		myAnimator.SetFloat("Move", value);
	}

	/// <summary>
	/// Retargets to the current animated value, so the wall stops where it is. wallCurrentPosition
	/// keeps its logical value, so the next step still builds on it.
	/// </summary>
	public void Block(){
		MoveTo(currentValue);
	}

	public void MoveWall(){
		HandleOnWallShouldMove(0);
	}

	/// <summary>
	/// Animates back to 0 rather than to firstStep. The first-move flag stays set, so the next move
	/// adds wallIncrement.
	/// </summary>
	public void ResetWall(){
		wallCurrentPosition = 0;
		MoveTo(wallCurrentPosition);
	}
}
