/*
 * Launches travelling graphics at random board tiles and tags each tile that is hit with an
 * increment amount. UpdateFromJson sends the character's tile pair either to its own collect
 * controller or to the win condition on its parent. Entering the action state runs LogicChain as a
 * coroutine. LogicChain picks tiles that match unfinished collect pairs, blocks the counter panel
 * and controller, and raises OnIncrementStart. It then waits, launches one graphic per tile and
 * waits for all of them to land. Finally it raises OnIncrementDone, restores the panel and
 * controller and returns to idle. The activeTweens counter is shared by the launcher and the
 * per-tile coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.Game.WorldRepresentation.Characters.Conditions;
using System;
using System.Linq;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours.Abstract;
using static ElmeNex.StatesMachine.FSM;
using DG.Tweening;
using ObnoNex.Game.Match3Engine;

public class TileValueIncrementerBehaviour : ObnoNex.Game.WorldRepresentation.Characters.Behaviours.AbstractBaseBehaviour
{
  [Header("Tile value incrementer")]
  public int numberOfAffectedtiles;
  public float graphicTravelSpeed = 10f;
  public float onIncrementAnimationDelay = 2f;
  public int ammountToIncrementValue;

  [Space(5f)]
  public GameObject travelGraphicPrefab;
  public GameObject incrementedTagPrefab;
  public Transform travelOriginPoint;
  public AnimationCurve trailsAnimCurve;
  public bool isSteppedTrailLaunch;
  public float steppedLaunchDelay = 0.25f;

  public static Action<TileValueIncrementerBehaviour> OnIncrementStart;
  public static Action<TileValueIncrementerBehaviour> OnIncrementDone;

  /// <summary>
  /// Counts the graphics still in flight. It is raised on each launch and lowered when that
  /// launch's per-tile coroutine ends, and the launcher waits for it to reach zero.
  /// </summary>
  private int activeTweens;

  protected override void OnDestroy()
  {
    base.OnDestroy();
    StopAllCoroutines();
  }

  public override void InitComponent(Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
  {
    base.InitComponent(jsonData, boardNumber);
  }

  public override void UpdateFromJson(Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
  {
    base.UpdateFromJson(jsonData, boardNumber);

    Core.Json.Levels.CharactersSerializer.CharacterCollectSerializer myJson = jsonData as Core.Json.Levels.CharactersSerializer.CharacterCollectSerializer;
    // The parent object must carry a CharacterDestroyTilesCondition, and jsonData must be a
    // CharacterCollectSerializer.
    CharacterDestroyTilesCondition winContion = transform.parent.GetComponent<CharacterDestroyTilesCondition>();

    winContion.inmortal = myJson.isInmortal;

    if (!myJson.destroyTilePair.isByColor)
    {
        uICounterPanelConfigurator.uiCounterPanelData.gemIcon = myJson.destroyTilePair.specificTileThumbnail;
    }

    // An immortal character gives its tile pair to this object's CollectTilesActionController;
    // otherwise the pair goes to the win condition.
    if (myJson.isInmortal)
    {
      CollectTilesActionController actionController = GetComponent<CollectTilesActionController>() as CollectTilesActionController;
      actionController.tilePair = myJson.destroyTilePair;
    }
    else
    {
      winContion.tilePair = myJson.destroyTilePair;
    }
  }

  protected override void SeekTarget(List<List<AbstractTile>> candidates)
  {

  }

  protected override void DoAction()
  {
    ChangeStateToAction();
  }

  public override void Die()
  {
    base.Die();
    myCharacterBehaviour.Die();
    ChangeStateToDead();
  }

  public void BlockUIPanel()
  {
    if (uiCounterPanel != null)
    {
      uiCounterPanel.BlockUIPanel();
    }
  }

  public void UnlockUIPanel()
  {
    if (uiCounterPanel != null)
    {
      uiCounterPanel.UnBlockUIPanel();
    }
  }

  private IEnumerator LogicChain()
  {
    List<AbstractTile> tilesToIncrementValue = GetTilesToIncrementValue();

    BlockUIPanel();
    actionController.Disable();

    if (OnIncrementStart != null)
    {
      OnIncrementStart(this);
    }

    yield return new WaitForSeconds(onIncrementAnimationDelay);
    yield return StartCoroutine(SpawnAndSendGraphicsToTargets(tilesToIncrementValue));
    yield return null;

    if (OnIncrementDone != null)
    {
      OnIncrementDone(this);
    }

    UnlockUIPanel();
    actionController.Enable();
    ChangeStateToIdle(null);
  }

  /// <summary>
  /// Gathers the tile pairs of every other collect controller, plus those of the first win
  /// condition when it is a WinCollectTiles. It then returns up to numberOfAffectedtiles random
  /// picks from the normal, targetable, destructible board tiles that match an unfinished pair.
  /// </summary>
  private List<AbstractTile> GetTilesToIncrementValue()
  {
    BoardData boardData = Match3Manager.Instance.boardData;
    List<AbstractTile> candidates = new List<AbstractTile>();
    List<AbstractTile> result = new List<AbstractTile>();
    int randomIndex;

    List<CollectTilesActionController> auxlistCollectAction = new List<CollectTilesActionController>();
    List<DestroyTilesPair> auxcollectPairsToIgnore = new List<DestroyTilesPair>();

    auxlistCollectAction.AddRange(CollectTilesActionController.allCollectTilesActionController);

    foreach (CollectTilesActionController item in auxlistCollectAction)
    {
      // This character's own controller is left out, so its own pair never selects tiles.
      if (item == this.actionController)
      {
        continue;
      }

      auxcollectPairsToIgnore.Add(item.tilePair);
    }

    if (Match3Manager.Instance.WinConditions.GetWinConditions()[0] is WinCollectTiles)
    {
      auxcollectPairsToIgnore.AddRange((Match3Manager.Instance.WinConditions.GetWinConditions()[0] as WinCollectTiles).destroyTiles);

    }

    for (int r = 0; r < boardData.numRows; r++)
    {
      for (int c = 0; c < boardData.numColumns; c++)
      {
        if (boardData[r, c] != null && boardData[r, c].Tile != null && boardData[r, c].Tile.tileType == TileType.Normal && !boardData[r, c].Tile.cantBeTarget && boardData[r, c].Tile.isDestructible)
        {
          // A tile that matches several unfinished pairs is added once per pair, which raises its
          // odds and lets it be picked more than once.
          foreach (DestroyTilesPair destroyPair in auxcollectPairsToIgnore)
          {
            // A finished pair adds nothing; for example, a pair with number 10 and current 10 is
            // skipped.
            if (destroyPair.current >= destroyPair.number)
            {
              continue;
            }

            if (destroyPair.isByColor)
            {
              if (boardData[r, c].Tile.tileColor == destroyPair.tileColor)
              {
                candidates.Add(boardData[r, c].Tile);
              }
            }
            else
            {
              if (boardData[r, c].Tile.tileType == destroyPair.tileType)
              {
                candidates.Add(boardData[r, c].Tile);
              }
            }
          }

        }
      }
    }

    if (candidates.Count > 0)
    {
      // Each pick is removed from the candidates. With numberOfAffectedtiles 3 and two candidates,
      // both are taken and the loop stops early. With no candidates the result is empty, and
      // LogicChain launches no graphics.
      for (int i = 0; i < numberOfAffectedtiles; i++)
      {
        randomIndex = UnityEngine.Random.Range(0, candidates.Count);
        result.Add(candidates[randomIndex]);
        candidates.RemoveAt(randomIndex);

        if (candidates.Count == 0)
        {
          break;
        }
      }
    }

    return result;
  }

  private IEnumerator SpawnAndSendGraphicsToTargets(List<AbstractTile> targetTiles)
  {
    for (int i = 0; i < targetTiles.Count; i++)
    {
      if (targetTiles[i] == null)
      {
        continue;
      }

      //Tweens running
      activeTweens++;

      //New graphic travel
      StartCoroutine(SpawnAndSendGraphicToTile(targetTiles[i]));
      AudioEventsBroadcaster.SendAudioEvent("JakkuLayout_GonkDroid_Shoot", MasterSoundManager.EventOption.PLAY, null);

      // In stepped mode, launches are spaced by steppedLaunchDelay, with no wait after the last
      // one; otherwise every graphic leaves in the same frame.
      if (isSteppedTrailLaunch && i < targetTiles.Count - 1)
      {
        yield return new WaitForSeconds(steppedLaunchDelay);
      }
    }

    while (activeTweens > 0)
    {
      yield return null;
    }
  }

  private IEnumerator SpawnAndSendGraphicToTile(AbstractTile tile)
  {
    GameObject obj = null;
    Tweener auxTweener = null;
    obj = Instantiate(travelGraphicPrefab);
    obj.transform.SetParent(Match3Manager.Instance.fxPool);
    // The origin point is in layout-camera space, so it goes through screen space into game-camera
    // world space and is then flattened to z 0.
    obj.transform.position = Match3Manager.Instance.gameCamera.ScreenToWorldPoint(Match3Manager.Instance.layoutCamera.WorldToScreenPoint(travelOriginPoint.position));
    obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, 0);

    // SetSpeedBased makes graphicTravelSpeed a speed in units per second, so the travel time
    // depends on the distance.
    auxTweener = obj.transform.DOMove(tile.transform.position, graphicTravelSpeed, false).SetEase(trailsAnimCurve).SetSpeedBased();

    // A speed-based tween works out its duration when it starts, so one frame passes before
    // Duration is read.
    yield return null;
    yield return new WaitForSeconds(auxTweener.Duration(true));

    ParticleSystem[] parts = obj.GetComponentsInChildren<ParticleSystem>();

    foreach (ParticleSystem item in parts)
    {
      var em = item.emission;
      // Zeroing the emission stops new particles, while those already emitted play out before the
      // object is destroyed five seconds later.
      em.rate = new ParticleSystem.MinMaxCurve() { constantMin = 0, constantMax = 0 };
    }

    Destroy(obj, 5f);

    // The tile is tagged on arrival, and only then is this graphic counted as done.
    IncrementValueOfTile(tile);
    activeTweens--;
  }

  private void IncrementValueOfTile(AbstractTile tileToIncrementValue)
  {
    if (tileToIncrementValue != null)
    {
      AddGraphicTagToTile(tileToIncrementValue);
    }
  }

  private void AddGraphicTagToTile(AbstractTile tile)
  {
    // A tile that already has a tag has its amount raised instead of getting a second tag. A new
    // tag is parented at the tile model's origin and initialised with the amount and the tile.
    TileIncremented incrementedTag = tile.tileModelTransform.GetComponentInChildren<TileIncremented>();

    if (incrementedTag != null)
    {
      incrementedTag.IncrementAmmount(ammountToIncrementValue);
    }
    else
    {
      GameObject tagObj = Instantiate(incrementedTagPrefab);
      tagObj.transform.SetParent(tile.tileModelTransform);
      tagObj.transform.localPosition = Vector3.zero;
      incrementedTag = tagObj.GetComponent<TileIncremented>();
      incrementedTag.InitComponent(ammountToIncrementValue, tile);
    }
  }

  protected override void InitActionState()
  {


  }

  protected override void EnterActionState(Hashtable _parameters)
  {
    Match3Manager.Instance.hintsController.StopHintTiles(this);
    StartCoroutine(LogicChain());
  }

  protected override void UpdateActionState()
  {

  }

  protected override void ExitActionState(FSMState _nextState)
  {
    myCharacterBehaviour.RaiseOnCharacterDone();
  }
}

/// <summary>
/// Holds a tween together with a GameObject.
/// </summary>
public class TweenAndObject
{
  public Tweener tweener;
  public GameObject obj;

  public TweenAndObject(Tweener _tweener, GameObject _obj)
  {
    tweener = _tweener;
    obj = _obj;
  }
}
