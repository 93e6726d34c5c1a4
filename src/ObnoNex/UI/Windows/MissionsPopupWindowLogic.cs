/*
 * Drives the missions popup. Mission buttons are found by mission ID in the list held by the
 * window's MissionsPopupConfigurator, and calls are forwarded to each button's
 * MissionButtonController. FocusOnMission tweens the scroll content so that a mission outside the
 * viewport comes into view. Each of its exit paths, early returns included, raises the static
 * OnFocusOnMission event, so listeners get a completion signal even when nothing scrolls. Each end
 * of the window animator's animation flips an open flag and raises OnOpenMissionsPanel or
 * OnCloseMissionsPanel, so open and close animations are expected to alternate.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.UI.PopUps;

namespace ObnoNex.UI.Windows
{
    public class MissionsPopupWindowLogic : RenneZoWindowLogic
    {
        #region public properties
        /// <summary>
        /// Public, but Start overwrites it with the WindowAnimator on the same GameObject, so any
        /// Inspector assignment is replaced, by null if no such component is there.
        /// </summary>
        public WindowAnimator windowAnimator;
        #endregion

        #region private properties
        /// <summary>
        /// Starts false and flips on every animation end, so the first animation that ends counts
        /// as the opening one.
        /// </summary>
        private bool isOpen;

        /// <summary>
        /// Duration in seconds of the scroll tween in FocusOnMission.
        /// </summary>
        public float focusOnMissionTime = 1;
        #endregion

        #region unity hooks
        private void Start()
        {
            windowAnimator = GetComponent<WindowAnimator>();

            if(windowAnimator != null)
            {
                // Removed again in OnDestroy so the animator stops calling into a destroyed
                // window.
                windowAnimator.OnAnimationEnd += HandleOnAnimationEnd;
            }
        }

        private void OnDestroy()
        {
            if(windowAnimator != null)
            {
                windowAnimator.OnAnimationEnd -= HandleOnAnimationEnd;
            }
        }
        #endregion

        #region public methods
        public void FocusOnMission(string missionId)
        {
            MissionsPopupConfigurator missionsPopupConfigurator = Window.WindowViewConfigurator as MissionsPopupConfigurator;

            if (missionsPopupConfigurator == null)
            {
                EndFocusMission();

                return;
            }

            GameObject missionGameObject = GetMissionButtonGameObject(missionId);

            if (missionGameObject == null)
            {
                EndFocusMission();

                return;
            }

            ScrollRect scrollRect = missionsPopupConfigurator.scrollRect;

            if (scrollRect == null || !scrollRect.enabled)
            {
                EndFocusMission();

                return;
            }

            RectTransform scrollRectTransform = scrollRect.GetComponent<RectTransform>();
            RectTransform scrollContent = scrollRect.content;
            RectTransform missionRectTransform = missionGameObject.GetComponent<RectTransform>();

            // Despite its name, scrollTop holds the viewport's world-space center y; the real top
            // and bottom edges are derived from it below.
            float scrollTop = GetRectTransformWorldCenter(scrollRectTransform).y;
            float missionCenter = GetRectTransformWorldCenter(missionRectTransform).y;

            float scrollHeight = GetRectTransformWorldSize(scrollRectTransform).y;
            float missionHeight = GetRectTransformWorldSize(missionRectTransform).y;

            float scrollRectTop = scrollTop + (scrollHeight/2);
            float scrollRectBottom = scrollTop - (scrollHeight/2);

            float missionRectTop = missionCenter + (missionHeight / 2);
            float missionRectBottom = missionCenter - (missionHeight / 2);
            // The mission is already fully inside the viewport, so nothing scrolls, but the focus
            // event is still raised.
            if (scrollRectBottom <= missionRectBottom && scrollRectTop >= missionRectTop)
            {
                EndFocusMission();

                return;
            }

            // +1 when the mission sits below the viewport center and -1 when it sits above;
            // Mathf.Sign returns 1 for zero.
            float direction = Mathf.Sign(scrollTop - missionCenter);

            // Moves the mission's center onto the viewport center, then backs off by half the
            // viewport height minus half the mission height, so the mission's near edge lands on
            // the viewport's edge. Example: viewport center 0 and height 10, mission center -8 and
            // height 2; direction is +1 and distance = 8 + (-5 + 1) = 4, which puts the mission's
            // bottom at -5, the viewport bottom.
            float distance = scrollTop - missionCenter + (direction * ( -(scrollHeight / 2) + (missionHeight / 2)));

            // Moves the content in world space; the focus event is raised only when the tween
            // completes.
            scrollContent.DOMoveY(scrollContent.position.y + distance, focusOnMissionTime).OnComplete(
                () =>
                {
                    EndFocusMission();
                }
            );
        }

		/// <summary>
		/// Returns the world center of the mission's progress goal icon, or Vector3.zero when the
		/// button or its controller can't be found.
		/// </summary>
		public Vector3 GetMissionButtonCollectTileTargetPosition(string missionId)
		{
            GameObject missionGameObject = GetMissionButtonGameObject(missionId);

            if (missionGameObject == null)
            {
                return Vector3.zero;
            }

            MissionButtonController missionButtonController = missionGameObject.GetComponent<MissionButtonController>();

            if (missionButtonController == null)
            {
                return Vector3.zero;
            }

            return GetRectTransformWorldCenter(missionButtonController.progressGoalIconImage.transform as RectTransform);
		}

		/// <summary>
		/// Sets a flag on the mission's controller; does nothing if the mission button or its
		/// controller isn't found.
		/// </summary>
		public void DisableCollectRewardMission(string missionId)
		{
            GameObject missionGameObject = GetMissionButtonGameObject(missionId);

            if (missionGameObject == null)
            {
                return;
            }

            MissionButtonController missionButtonController = missionGameObject.GetComponent<MissionButtonController>();

            if (missionButtonController == null)
            {
                return;
            }

            missionButtonController.disableCollectReward = true;
		}

        /// <summary>
        /// Sets hiddenAfterPopupOpened on the mission's controller; does nothing if the button or
        /// its controller isn't found.
        /// </summary>
        public void HideMission(string missionId)
        {
            GameObject missionGameObject = GetMissionButtonGameObject(missionId);

            if (missionGameObject == null)
            {
                return;
            }

            MissionButtonController missionButtonController = missionGameObject.GetComponent<MissionButtonController>();

            if (missionButtonController == null)
            {
                return;
            }

            missionButtonController.hiddenAfterPopupOpened = true;
        }

        public void ExecuteEntryAnimationForMissions(List<string> missionsIds)
        {
            // A null or empty list does nothing; null or empty IDs inside it are skipped.
            if (missionsIds == null || missionsIds.Count == 0)
            {
                return;
            }

            foreach (string missionId in missionsIds)
            {
                if (string.IsNullOrEmpty(missionId))
			    {
				    continue;
			    }

			    ExecuteEntryAnimationForMission(missionId);
		    }
	    }

	    public void ExecuteEntryAnimationForMission(string missionId)
	    {
		    GameObject missionGameObject = GetMissionButtonGameObject(missionId);

		    if (missionGameObject == null)
		    {
			    return;
		    }

            MissionButtonController missionButtonController = missionGameObject.GetComponent<MissionButtonController>();

		    if (missionButtonController == null)
		    {
			    return;
		    }

            missionButtonController.ExecuteEntryAnimation();
	    }

        public void ShowMissionAvailable(string missionId)
        {
            GameObject missionGameObject = GetMissionButtonGameObject(missionId);

            if (missionGameObject == null)
            {
                return;
            }

            MissionButtonController missionButtonController = missionGameObject.GetComponent<MissionButtonController>();

            if (missionButtonController == null)
            {
                return;
            }

            missionButtonController.ShowAvailable();
        }

		/// <summary>
		/// Closes the popup only when the current window's logic is a DroidBayWindowLogic;
		/// otherwise the button does nothing.
		/// </summary>
		public override void ExitButton()
		{
			DroidBayWindowLogic droidBayWindowLogic =
				Singleton<WindowManager>.Instance.CurrentWindow.WindowLogic as DroidBayWindowLogic;

			if (droidBayWindowLogic == null)
			{
                return;
			}

            droidBayWindowLogic.CloseMissionsPopup(false);
		}

        public  void ShowInfo()
        {
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.MissionCyclePopup, null, NavigationActionPriority.ExecuteWhenReady);
        }
        #endregion

        #region private methods
        private void HandleOnAnimationEnd(GUIAnimation animation)
        {
            OpenClosePopUp();
        }

        private void OpenClosePopUp()
        {
            isOpen = !isOpen;

            if (isOpen)
            {
                if (OnOpenMissionsPanel != null)
                {
                    OnOpenMissionsPanel();
                }
            }
            else
            {
                if (OnCloseMissionsPanel != null)
                {
                    OnCloseMissionsPanel();
                }
            }
        }

        /// <summary>
        /// Scans MissionButtons linearly, skipping null entries and entries without a
        /// MissionButtonController, and returns the first one whose MissionId equals the argument,
        /// else null. With duplicate IDs the earliest entry wins.
        /// </summary>
        public GameObject GetMissionButtonGameObject(string missionId)
        {
            MissionsPopupConfigurator missionsPopupConfigurator = Window.WindowViewConfigurator as MissionsPopupConfigurator;

            if (missionsPopupConfigurator == null)
            {
                return null;
            }

            List<GameObject> missionButtons = missionsPopupConfigurator.MissionButtons;

            if (missionButtons == null)
            {
                return null;
            }

            MissionButtonController missionButtonController;
            foreach (GameObject missionGameObject in missionButtons)
            {
                if (missionGameObject == null)
                {
                    continue;
                }

                missionButtonController = missionGameObject.GetComponent<MissionButtonController>();

                if (missionButtonController == null)
                {
                    continue;
                }

                if (missionButtonController.MissionId == missionId)
                {
                    return missionGameObject;
                }
            }

            return null;
        }

        private void EndFocusMission()
        {
            if (OnFocusOnMission != null)
            {
                OnFocusOnMission();
            }
        }

        /// <summary>
        /// GetWorldCorners fills the corners as bottom-left, top-left, top-right and bottom-right.
        /// The midpoint of corners 0 and 2 is the world center: for example, (0,0) and (4,10) give
        /// (2,5).
        /// </summary>
        private Vector3 GetRectTransformWorldCenter(RectTransform rectTransform)
        {
            Vector3[] v = new Vector3[4];

            rectTransform.GetWorldCorners(v);

            Vector3 center = ((v[2] - v[0]) / 2)  + v[0];

            return center;
        }

        /// <summary>
        /// Returns the diagonal from bottom-left to top-right, so x and y are the world width and
        /// height, even though the local variable is called center.
        /// </summary>
        private Vector3 GetRectTransformWorldSize(RectTransform rectTransform)
        {
            Vector3[] v = new Vector3[4];

            rectTransform.GetWorldCorners(v);

            Vector3 center = v[2] - v[0];

            return center;
        }
        #endregion

        #region events
        /// <summary>
        /// These events are static, so subscribers hear them from any instance and have to
        /// unsubscribe themselves.
        /// </summary>
        public static event Action OnCloseMissionsPanel;
        public static event Action OnOpenMissionsPanel;

        public static event Action OnFocusOnMission;
        #endregion
    }
}
