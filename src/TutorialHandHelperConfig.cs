/*
 * Serializable settings for a helper hand: its prefab, its distance from the camera, an animation
 * trigger name for each gesture, and an auto-start time.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialHandHelperConfig
{
	public GameObject helperHand;

	public float distanceHandFromCamera = 5f;

	public string handUpAnimTriggerName = "Up";

	public string handDownAnimTriggerName = "Down";

	public string handLeftAnimTriggerName = "Left";

	public string handRightAnimTriggerName = "Right";

	public string handSingleAnimTriggerName = "Show";

	public string handShowAnimTriggerName = "Show";

	public float autoStartTime = 5f;
}
