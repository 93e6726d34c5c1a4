/*
 * Flies a graphic to an immortal blocker tile, pecks it away and flies back, dying once no
 * blockers remain. When the board is shown, the blocker count is taken from targets fetched
 * through a win-condition action class created by reflection. Entering the action state runs
 * LogicChain as a coroutine. LogicChain disables input and the counter panel and chains the fly,
 * peck and return coroutines. It then either calls Die or restores input and returns to idle.
 * OnDestroy removes the board-shown subscription made in InitComponent and stops every coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours.Abstract;
using System;
using ElmeNex.Core.Utils;
using System.Linq;

public class SteelPeckerBehaviour : ObnoNex.Game.WorldRepresentation.Characters.Behaviours.AbstractBaseBehaviour
{
  [Header("SteelPeckerBehaviour")]
  [Header("References")]
  public Transform graphicTransform;
  /// <summary>
  /// Counts the blockers left to peck. It is set from the first non-empty target list when the
  /// board shows, lowered by one per peck, and checked at the end of each LogicChain run.
  /// </summary>
  private int inmortalBlockersCount;

  [Header("Settings")]
  public float flightDuration = 2f;
  public float peckingDuration = 0.5f;

  public override void InitComponent(Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
  {
    base.InitComponent(jsonData, boardNumber);
    inmortalBlockersCount = 0;

    Match3Logic.OnShowBoard += HandleOnShowBoard;
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();

    Match3Logic.OnShowBoard -= HandleOnShowBoard;
    StopAllCoroutines();
  }

  private void HandleOnShowBoard(float arg1, float arg2)
  {
    object arguments;
    var type = GetActionFromWinCondition(out arguments);
    List<List<AbstractTile>> candidates = new List<List<AbstractTile>>();
    if (type == string.Empty)
    { throw new ArgumentNullException("There are not Actions for these Win Conditions"); }

    // The name must resolve through Type.GetType, and the type needs a parameterless constructor
    // for Activator.CreateInstance.
    System.Type fetcher = System.Type.GetType(type);
    var obj = System.Activator.CreateInstance(fetcher);
    candidates = (obj as AbstractActionForWinCondition).GetTargets(arguments);
    // Only the first non-empty list is counted, matching SeekTarget, which also prefers the first
    // non-empty list.
    var firstNonEmpty = candidates.FirstOrDefault(c => c.Count > 0);
    // For candidates [[], [x, y]] the count is 2; with no non-empty list it is 0.
    inmortalBlockersCount = firstNonEmpty != null ? firstNonEmpty.Count : 0;
  }

  public override void UpdateFromJson(Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
  {
    base.UpdateFromJson(jsonData, boardNumber);
  }

  protected override void SeekTarget(List<List<AbstractTile>> candidates)
  {
    for (int i = 0; i < candidates.Count; i++)
    {
      if (candidates[i].Count > 0)
      {
        currentTile = candidates[i][UnityEngine.Random.Range(0, candidates[i].Count)];
        break;
      }
    }
  }

  protected override void DoAction()
  {
    ChangeStateToAction(null);
  }

  /// <summary>
  /// The controller and counter panel are also shut down here, since LogicChain leaves them
  /// disabled on its dying path.
  /// </summary>
  public override void Die()
  {
    base.Die();
    myCharacterBehaviour.Die();

    actionController.Disable();
    uiCounterPanel.FinishPanelUI();
    ChangeStateToDead(null);
  }

  private IEnumerator LogicChain()
  {
    SelectCandidateTile();
    actionController.Disable();
    uiCounterPanel.BlockUIPanel();

    // With no tile selected nothing is pecked, but the count check below still runs and can end in
    // Die.
    if (currentTile == null)
    {
      Debug.Log("Current tile null", Color.red, Debug.Priority.High);
      yield return null;
    }
    else
    {
      //FLY TO CURRENT TILE
      yield return StartCoroutine(FlyToTarget(currentTile.transform, true));
      yield return StartCoroutine(PeckAndDestroyInmortalBlocker());
      // The tile's position is converted into layout-camera space, while the character's position
      // is used as it is.
      yield return StartCoroutine(FlyToTarget(myCharacterBehaviour.transform));
    }

    currentTile = null;

    if (inmortalBlockersCount == 0)
    {
      Die();
    }
    else
    {
      actionController.Enable();
      uiCounterPanel.UnBlockUIPanel();
      ChangeStateToIdle(null);
    }
  }

  /// <summary>
  /// Moves graphicTransform linearly to a destination sampled once before the loop. Each frame t
  /// grows by deltaTime / flightDuration, clamped to 1, and the loop breaks on the frame after t
  /// reaches 1, which leaves the graphic exactly on target. With flightDuration 2 at 60 fps, t
  /// gains about 0.0083 per frame, so the flight takes roughly 120 frames.
  /// </summary>
  private IEnumerator FlyToTarget(Transform destination, bool convertToLayoutPos = false)
  {
    Transform target = graphicTransform;
    float t = 0.0f;
    float durationOffset = 1 / flightDuration;
    Vector3 startPos = target.position;
    Vector3 lastDestinationPos = Vector3.zero;

    Vector3 targetDestinationPos = Vector3.zero;

    if (convertToLayoutPos)
    {
      //Convert game camera screen position to layout camera world position
      targetDestinationPos = Match3Manager.Instance.gameCamera.WorldToScreenPoint(destination.position);
      // The screen point's depth is the graphic's distance from the layout camera, so the
      // converted point sits at about that distance in front of the camera.
      targetDestinationPos = Match3Manager.Instance.layoutCamera.ScreenToWorldPoint(new Vector3(targetDestinationPos.x, targetDestinationPos.y, Vector3.Distance(target.position, Match3Manager.Instance.layoutCamera.transform.position)));
    }
    else
    {
      //Use game camera world position
      targetDestinationPos = destination.position;
    }

    while (true)
    {
      lastDestinationPos = targetDestinationPos;
      target.position = Vector3.Lerp(startPos, lastDestinationPos, t);

      if (t >= 1)
      {
        break;
      }

      t = Mathf.Clamp01(t + Time.deltaTime * durationOffset);
      yield return null;
    }
  }

  /// <summary>
  /// Waits peckingDuration seconds as the peck, then destroys the tile and counts down one blocker.
  /// </summary>
  private IEnumerator PeckAndDestroyInmortalBlocker()
  {
    yield return new WaitForSeconds(peckingDuration);
    currentTile.DestroyGameObject();
    inmortalBlockersCount--;
  }

  protected override void InitActionState()
  {


  }

  protected override void EnterActionState(System.Collections.Hashtable _parameters)
  {
    Match3Manager.Instance.hintsController.StopHintTiles(this);
    StartCoroutine(LogicChain());
  }

  protected override void UpdateActionState()
  {

  }

  protected override void ExitActionState(ElmeNex.StatesMachine.FSM.FSMState _nextState)
  {
    myCharacterBehaviour.RaiseOnCharacterDone();
  }
}
