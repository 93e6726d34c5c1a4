/*
 * Drives a mission tile's icon, "+n" label and progress bar. Init records the starting count and
 * the total. SetCount adds the count collected in the level to that start. If no
 * missiontileaIndicatorAnimator is assigned, the refresh runs at once; otherwise it is left to
 * listeners of OnSetCount. UpdateValuesNow animates the bar from its present fill to current/total
 * over fillTime, then raises OnProgressbarUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI
{
	public class MissionTileIndicator : MonoBehaviour
	{
		public Image image;
		public Image barProgress;
		public Text label;

		public event Action OnSetCount;
		public event Action OnProgressbarUpdated;
		public MissionTileIndicatorAnimator missiontileaIndicatorAnimator;

		private int total;
		private int current;
		private int initCount;
		private int collectedInLevel;
		private float time;
		public float fillTime = 0.5f;

		public void Init(Sprite _sprite, int _current, int _total)
		{
			initCount = _current;
			current = _current;
			total = _total;
			image.sprite = _sprite;
			barProgress.fillAmount = 0f;
			UpdateValuesNow();
		}

		public void SetCount(int _count)
		{
			// Example: Init with 3, then SetCount(2), gives current 5 while the label shows +2.
			current = initCount + _count;
			collectedInLevel = _count;
			UpdateValues();
			if (OnSetCount != null)
			{
				OnSetCount();
			}
		}

		private void UpdateValues()
		{
			if (missiontileaIndicatorAnimator == null)
			{
				UpdateValuesNow();
			}
		}

		public void UpdateValuesNow()
		{
			label.text = "+" + collectedInLevel;

			// A total of zero or less leaves the bar untouched and avoids dividing by zero.
			if (total > 0)
			{
				float fillAmount = (float)current / (float)total;
				StartCoroutine(AnimateBarProgress(fillAmount, fillTime));
			}
		}

		private string GetValuePercentFormat(int current)
		{
			return string.Format("{0}/{1}", current, total);
		}

		private IEnumerator AnimateBarProgress(float fillAmount, float duration)
		{
			time = duration;
			float lastAmount = barProgress.fillAmount;

			while (time > 0)
			{
				float lerpVal = 1 - (time / duration); 
				barProgress.fillAmount = Mathf.Lerp(lastAmount, fillAmount, lerpVal);
				time -= Time.deltaTime;
				yield return null;
			}

			if (OnProgressbarUpdated != null)
			{
				OnProgressbarUpdated();
			}
		}
	}
}
