/*
 * Serializable data for one collect type: its goal count, score counter, progress bar, and
 * goal-frame prefab with anchors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI
{	
	[Serializable]
	public class CollectTypeConfig
	{
		public int goalNum;
		public CounterTweener scoreLabel;
		public GameObject progressBarGameObject;
		public Image progressBarImage;
		public GameObject achieveScoreCounter;
		
		public GameObject goalFramePrefab;
		public List<Transform> goalFrameAnchors;
	}
}
