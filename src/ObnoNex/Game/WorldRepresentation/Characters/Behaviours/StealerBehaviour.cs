/*
 * Steals one board tile. It picks a random candidate tile, clones the tile's sprite into a fake
 * tile that flies toward the character, and removes the real tile from the board. EnterActionState
 * does all of this in one call, and the flight then runs on its own. The static OnFakeTileEnded
 * event brings control back, and the handler moves to idle only when the finished fake tile is
 * this behaviour's copy. ExitActionState unsubscribes, re-allows falling on the emptied piece,
 * removes the target particle, stops the gravity timer and reports the character done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours
{
  public class StealerBehaviour : AbstractBaseBehaviour
  {
    [Header("Game Objects")]
    public GameObject targetTileParticlePrefab;
    private GameObject targetTileParticle;
    private Match3BoardPiece currentBoardPiece;
    private Coroutine waitForGravity;
    private Vector3 targetPosition;

    [Space(5f)]
    [Header("Stealer Settings")]
    public float stealSpeed = 6;
    public float waitUntilGravityEnabled = 0.5f;

    private StealerGraphicFakeTile copy;

    /// <summary>
    /// Lists are scanned in order and the first non-empty one wins. For [[], [a, b, c]], one of a,
    /// b or c is taken at random, since the upper bound of Random.Range is exclusive. If every list
    /// is empty, currentTile keeps its previous value.
    /// </summary>
    protected override void SeekTarget(List<List<AbstractTile>> candidates)
    {
      for (int i = 0; i < candidates.Count; i++)
      {
        if (candidates[i].Count > 0)
        {
          currentTile = candidates[i][Random.Range(0, candidates[i].Count)];
          break;
        }
      }
    }

    protected override void DoAction()
    {
      ChangeStateToAction(null);
    }

    public override void Die()
    {
      base.Die();
      myCharacterBehaviour.Die();
      ChangeStateToDead(null);
    }

    public override void UpdateFromJson(Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
    {
      base.UpdateFromJson(jsonData, boardNumber);
    }

    protected override void InitActionState()
    {


    }

    protected override void EnterActionState(System.Collections.Hashtable _parameters)
    {
      SelectCandidateTile();

      ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this);

      currentBoardPiece = currentTile.BoardPiece as Match3BoardPiece;
      // Falling into this piece stays off until WaitAndEnableGravity re-enables it after
      // waitUntilGravityEnabled seconds (0.5 by default), or until ExitActionState does, whichever
      // comes first.
      currentBoardPiece.AllowTileFalling = false;
      waitForGravity = StartCoroutine(WaitAndEnableGravity());
      targetTileParticle = Instantiate(targetTileParticlePrefab, currentBoardPiece.transform.position, currentBoardPiece.transform.rotation);
      myCharacterBehaviour.DoSound();
      myCharacterBehaviour.myAnimator.SetTrigger("DoAction");

      SpriteRenderer sprite = currentTile.GetComponentInChildren<SpriteRenderer>();

      // GetComponentInChildren skips inactive objects, so the lookup is retried with a helper that
      // also searches inactive children.
      if(sprite == null)
      {
        sprite = ObnoNex.Utils.RenneZoUtils.Instance.GetComponentInChildrenInactive<SpriteRenderer>(currentTile.transform);
      }

      if(sprite == null)
      {
        Debug.LogError("NO SPRITE FOUND FOR " + currentTile.name + ". Probably the sprite GameObject is disabled or is not there.");
      }

      copy = PrepareCopy(sprite);

      Vector3 screenPositionEnd = Vector3.zero;
      Vector3 worldPositionEnd = Vector3.zero;

      // The character's position goes to screen space through the middle-ground camera and back to
      // world space through the game camera, so the copy heads to where the character appears on
      // screen.
      screenPositionEnd = ElmeNex.Core.Utils.Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.worldMiddleGroundCamera.WorldToScreenPoint(myCharacterBehaviour.transform.position);
      worldPositionEnd = ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(screenPositionEnd);

      copy.Initialize(worldPositionEnd, stealSpeed);

      // The event is static, so it can report other fake tiles; the handler reacts only to copy.
      AbstractGraphicFakeTile.OnFakeTileEnded += HandleOnFakeTileEnded;

      // The copy is cloned from this tile's sprite, so it has to be made before the tile is
      // removed and destroyed.
      currentTile.BoardPiece.RemoveTile();
      Destroy(currentTile.gameObject);
    }

    protected override void UpdateActionState()
    {

    }

    protected override void ExitActionState(ElmeNex.StatesMachine.FSM.FSMState _nextState)
    {
      AbstractGraphicFakeTile.OnFakeTileEnded -= HandleOnFakeTileEnded;
      currentBoardPiece.AllowTileFalling = true;
      GameObject.Destroy(targetTileParticle);
      StopCoroutine(waitForGravity);
      myCharacterBehaviour.RaiseOnCharacterDone();
    }

    private void HandleOnFakeTileEnded(AbstractGraphicFakeTile fakeTile, AbstractTile realTile)
    {
      if (fakeTile == copy)
      {
        copy = null;
        ChangeStateToIdle();
      }
    }

    private StealerGraphicFakeTile PrepareCopy(SpriteRenderer _sprite)
    {
      SpriteRenderer copy = SpriteUtils.Instance.CopyTile(_sprite, _sprite.transform);
      return copy.gameObject.AddComponent<StealerGraphicFakeTile>();
    }

    public IEnumerator WaitAndEnableGravity()
    {
      yield return new WaitForSeconds(waitUntilGravityEnabled);
      currentBoardPiece.AllowTileFalling = true;
    }
  }
}
