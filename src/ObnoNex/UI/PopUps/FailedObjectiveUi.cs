/*
 * Shows what was left of the level's first win condition on the failed-objective popup. Awake
 * hides all four groups. InitComponent, which Start calls when autoInit is set, routes score and
 * battle conditions to the score group and every other condition to ShowGoalFrame. ShowGoalFrame
 * computes up to three remaining counts. It then picks the one-, two- or three-slot group by the
 * number of goal frames in the game UI, copying the sprite and sometimes the label from each
 * frame's GoalFrame. Only CurrentWinConditions[0] is ever read.
 */
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
	/// <summary>
	/// Script that manages the UI for the Failed Objective Popup
	/// </summary>
    public class FailedObjectiveUi : MonoBehaviour
    {
        #region references

        /// <summary>
        /// When this is false, Start does nothing, and InitComponent must be called from elsewhere.
        /// </summary>
        [Space(5)]
        [Header("")]
        public bool autoInit = false;

        //references to the Goal GameObjects
        [SerializeField]
        protected GameObject goalsGroup1;
        [SerializeField]
        protected GameObject goalsGroup2;
        [SerializeField]
        protected GameObject goalsGroup3;
        [SerializeField]
        protected GameObject goalScoreGroup;

        //references to the Openable Objects GameObjects: Text, Icon
        [SerializeField]
        protected Text goalsGroup1count0;
        /// <summary>
        /// Group N has N slots: countK and imageK are slot K, so group 3 uses slots 0 to 2.
        /// </summary>
        [SerializeField]
        protected Image goalsGroup1image0;
        [SerializeField]
        protected Text goalsGroup2count0;
        [SerializeField]
        protected Image goalsGroup2image0;
        [SerializeField]
        protected Text goalsGroup2count1;
        [SerializeField]
        protected Image goalsGroup2image1;
        [SerializeField]
        protected Text goalsGroup3count0;
        [SerializeField]
        protected Image goalsGroup3image0;
        [SerializeField]
        protected Text goalsGroup3count1;
        [SerializeField]
        protected Image goalsGroup3image1;
        [SerializeField]
        protected Text goalsGroup3count2;
        [SerializeField]
        protected Image goalsGroup3image2;
        /// <summary>
        /// Score and battle goals share this group. Only its count text is set, so the image keeps
        /// whatever sprite it already has.
        /// </summary>
        [SerializeField]
        protected Text goalScoreGroupCount;
        [SerializeField]
        protected Image goalScoreGroupImage;
        #endregion

        #region monobehaviour methods
        /// <summary>
        /// All groups start hidden, so only the group chosen during InitComponent ends up visible.
        /// </summary>
        private void Awake()
        {
            goalsGroup1.SetActive(false);
            goalsGroup2.SetActive(false);
            goalsGroup3.SetActive(false);
            goalScoreGroup.SetActive(false);
        }

        private void Start()
        {
            if (autoInit)
                InitComponent();
        }
        #endregion
		//---------------------------------------------------------------------

        /// <summary>
        /// Function that initializes the controller. It must be linked from unity editor to the Start method
        /// </summary>
        public void InitComponent()
        {
            ShowRemainingGoals();
        }

        /// <summary>
        /// Function that shows the goals
        /// </summary>
        protected void ShowRemainingGoals()
        {
            // Score and battle conditions both show a single number in the score group. Every
            // other condition type is handled by ShowGoalFrame.
            if (SWGame.Instance.UI.CurrentWinConditions[0] is SWWinScore)
            {
                ShowScoreGoal(SWGame.Instance.UI.CurrentWinConditions[0] as SWWinScore);
            }
            else if (SWGame.Instance.UI.CurrentWinConditions[0] is SWBattleModeWinCondition)
            {
                ShowBattleGoal(SWGame.Instance.UI.CurrentWinConditions[0] as SWBattleModeWinCondition);
            }
            else
            {
                ShowGoalFrame();
            }
        }

		protected void ShowScoreGoal(SWWinScore winScore)
		{
			goalScoreGroup.SetActive(true);
			// The value shown is the remaining score. For example, targetScore 5000 and bestScore
			// 3200 display "1800".
			goalScoreGroupCount.text = (winScore.targetScore - winScore.bestScore).ToString();
		}

        protected void ShowBattleGoal(SWBattleModeWinCondition battleGoal)
        {
            goalScoreGroup.SetActive(true);
            // Battle mode shows the tile count reported by the condition itself.
            goalScoreGroupCount.text = battleGoal.GetCurrentTilesToReach().ToString();
        }

		protected void ShowGoalFrame()
		{
			// There is one slot per possible goal. The value -1 marks a slot that no condition
			// filled, and the writes below skip any negative slot.
			float[] tileList = new float[] { -1.0f, -1.0f, -1.0f };

			if (SWGame.Instance.UI.CurrentWinConditions[0] is SWDropWinCondition)
            {
                var dropWinCondition = SWGame.Instance.UI.CurrentWinConditions[0] as SWDropWinCondition;
                for (int i = 0; i < dropWinCondition.destroyTiles.Length; ++i)
                {
                    // Each slot holds the remaining amount for that tile. For example, number 20
                    // and current 14 give 6.
                    tileList[i] = dropWinCondition.destroyTiles[i].number - dropWinCondition.destroyTiles[i].current;
                }
			}
			else if (SWGame.Instance.UI.CurrentWinConditions[0] is WinIlluminablesOn)
			{
                var winIlluminablesOn = SWGame.Instance.UI.CurrentWinConditions[0] as WinIlluminablesOn;
                // Illumination goals fill only slot 0, with target minus current illuminations.
                tileList[0] = winIlluminablesOn.targetIlluminations - winIlluminablesOn.currentIlluminations;
            }
			else if (SWGame.Instance.UI.CurrentWinConditions[0] is WinCollectTilesSequential)
			{
                var winCollectTilesSequential = SWGame.Instance.UI.CurrentWinConditions[0] as WinCollectTilesSequential;
                for (int i = 0; i < winCollectTilesSequential.destroyTiles.Length; ++i)
                {
                    tileList[i] = winCollectTilesSequential.destroyTiles[i].number - winCollectTilesSequential.destroyTiles[i].current;
                }
			}
            else if (SWGame.Instance.UI.CurrentWinConditions[0] is WinCollectTiles)
            {
                var winCollectTiles = SWGame.Instance.UI.CurrentWinConditions[0] as WinCollectTiles;
                for (int i = 0; i < winCollectTiles.destroyTiles.Length; ++i)
                {
                    tileList[i] = winCollectTiles.destroyTiles[i].number - winCollectTiles.destroyTiles[i].current;
                }
            }

            // The group is not chosen yet, so slot 0 is written into the first count of all three
            // groups, and slot 1 into groups 2 and 3. A float such as 6 prints as "6".
            if (tileList[0] >= 0)
            {
                goalsGroup1count0.text  = tileList[0].ToString();
                goalsGroup2count0.text  = tileList[0].ToString();
                goalsGroup3count0.text  = tileList[0].ToString();
            }
            if (tileList[1] >= 0)
            {
                goalsGroup2count1.text = tileList[1].ToString();
                goalsGroup3count1.text = tileList[1].ToString();
            }
            if (tileList[2] >= 0)
            {
                goalsGroup3count2.text = tileList[2].ToString();
            }

			// The group is picked by the number of goal frames in the game UI, not by how many
			// slots were filled. A count other than 1, 2 or 3 leaves every group hidden.
			if (SWGame.Instance.UI.goalFrames.Count == 1) //1 goal
			{
                // A missing frame logs an error and returns before the group is activated, so the
                // popup shows no goals.
                if (SWGame.Instance.UI.goalFrames[0] == null)
                {
                    Debug.LogError("Goal Frame 0 is null");
                    return;
                }
                var g0 = SWGame.Instance.UI.goalFrames[0].GetComponent<GoalFrame>();

                goalsGroup1.SetActive(true);

                goalsGroup1image0.sprite = g0.image.sprite;

                // For WinDestroyTiles, the in-game frame's label text replaces any count written
                // above.
                if (SWGame.Instance.UI.CurrentWinConditions[0] is WinDestroyTiles)
                {
                    goalsGroup1count0.text = g0.label.text;
                }
			}
			else if (SWGame.Instance.UI.goalFrames.Count == 2) //2 goals
			{
                if (SWGame.Instance.UI.goalFrames[0] == null)
                {
                    Debug.LogError("Goal Frame 0 is null");
                    return;
                }
                if (SWGame.Instance.UI.goalFrames[1] == null)
                {
                    Debug.LogError("Goal Frame 1 is null");
                    return;
                }

				var g0 = SWGame.Instance.UI.goalFrames[0].GetComponent<GoalFrame>();
				var g1 = SWGame.Instance.UI.goalFrames[1].GetComponent<GoalFrame>();

                goalsGroup2.SetActive(true);

				goalsGroup2image0.sprite = g0.image.sprite;
				goalsGroup2image1.sprite = g1.image.sprite;

                if (SWGame.Instance.UI.CurrentWinConditions[0] is WinDestroyTiles)
                {
                    goalsGroup2count0.text = g0.label.text;
                    goalsGroup2count1.text = g1.label.text;
                }
			}
			else if (SWGame.Instance.UI.goalFrames.Count == 3) //3 goals
			{
                if (SWGame.Instance.UI.goalFrames[0] == null)
                {
                    Debug.LogError("Goal Frame 0 is null");
                    return;
                }
                if (SWGame.Instance.UI.goalFrames[1] == null)
                {
                    Debug.LogError("Goal Frame 1 is null");
                    return;
                }
                if (SWGame.Instance.UI.goalFrames[2] == null)
                {
                    Debug.LogError("Goal Frame 2 is null");
                    return;
                }

				var g0 = SWGame.Instance.UI.goalFrames[0].GetComponent<GoalFrame>();
				var g1 = SWGame.Instance.UI.goalFrames[1].GetComponent<GoalFrame>();
				var g2 = SWGame.Instance.UI.goalFrames[2].GetComponent<GoalFrame>();

				goalsGroup3.SetActive(true);

                if (SWGame.Instance.UI.CurrentWinConditions[0] is WinDestroyTiles)
                {
                    goalsGroup3count0.text = g0.label.text;
                    goalsGroup3count1.text = g1.label.text;
                    goalsGroup3count2.text = g2.label.text;
                }

				goalsGroup3image0.sprite = g0.image.sprite;
				goalsGroup3image1.sprite = g1.image.sprite;
				goalsGroup3image2.sprite = g2.image.sprite;
			}
		}

	}
}
