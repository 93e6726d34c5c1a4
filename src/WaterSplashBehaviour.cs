/*
 * Lets a character recolor every colorable board tile of one color to another when it enters its
 * action state. UpdateFromJson reads a CharacterMultipleCollectSerializer. Outside a restart on
 * Expert difficulty, it first raises each destroy-tile goal by its offset. It then passes the
 * selected tile pair to the parent's CharacterDestroyTilesCondition, or to
 * CollectTilesActionController when the character is immortal. Entering the action state stops
 * hints and runs LogicChain. LogicChain disables actions, blocks the UI panel, animates and
 * recolors, asks the board to settle, then re-enables everything and returns to idle. Leaving the
 * action state raises OnCharacterDone.
 */
using UnityEngine;
using System.Collections.Generic;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using Core.Json.Levels.CharactersSerializer;
using ObnoNex.blackBoard;
using ObnoNex.Game.WorldRepresentation.Characters.Conditions;
using ElmeNex.Core.Utils;
using ElmeNex;
using System.Collections;

public class WaterSplashBehaviour : AbstractBaseBehaviour
{
    [Space(5f)]
    [Header("WaterSplashBehaviour properties")]
	public int destroyTilePairSerializeIndex;

    //To convert
    [Colors]
    public int colorToChange;
    [Colors]
	public int changeToColor;

    /// <summary>
    /// Seconds waited once, after all tiles are recolored, before the board stability check.
    /// </summary>
    public float afterConversionWaitTime = 0.5f;

    public override void InitComponent(AbstractCharacterSerializer jsonData, int boardNumber)
    {
        base.InitComponent(jsonData, boardNumber);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        StopAllCoroutines();
    }

    public override void UpdateFromJson(AbstractCharacterSerializer jsonData, int boardNumber)
    {
        base.UpdateFromJson(jsonData, boardNumber);

        // Any serializer of another type gives null here, and the member accesses below would then
        // throw.
        CharacterMultipleCollectSerializer myJsonData = jsonData as CharacterMultipleCollectSerializer;

        // Example: number 20 with mediumOffset 5 becomes 25. The change is made on the pair
        // objects in place, and recipeOffsets must have at least as many entries as
        // destroyTilePairs.
        if(Singleton<BlackBoard>.Instance.isRestart == false)
        {
			BlackBoard.DifficultEnum difficult = Singleton<BlackBoard>.Instance.Difficulty;
   
            if(difficult== BlackBoard.DifficultEnum.Expert)
            {
                for(int i = 0; i < myJsonData.destroyTilePairs.Count; i++)
                {
                    myJsonData.destroyTilePairs[i].number += myJsonData.recipeOffsets[i].mediumOffset;
                }   
            }              
        }
        else
        {
            //restart
        }
            

        // The condition is looked up on the parent transform, not on this object.
        CharacterDestroyTilesCondition cdtc = transform.parent.GetComponent<CharacterDestroyTilesCondition>();
        cdtc.inmortal = myJsonData.isInmortal;

        // The panel icon comes from the pair only for type-based pairs.
        if(myJsonData.destroyTilePairs[destroyTilePairSerializeIndex].isByColor == false)
        {
            uICounterPanelConfigurator.uiCounterPanelData.gemIcon = myJsonData.destroyTilePairs[destroyTilePairSerializeIndex].specificTileThumbnail;
        }


        // An immortal character's pair goes to the collect controller. Its condition keeps its
        // previous pair and, being immortal, subscribes to no tile destruction.
        if (myJsonData.isInmortal)
        {
            
            CollectTilesActionController cdtac = GetComponent<CollectTilesActionController>();          
            cdtac.tilePair = myJsonData.destroyTilePairs[destroyTilePairSerializeIndex];
        }
        else
        {
            cdtc.tilePair = myJsonData.destroyTilePairs[destroyTilePairSerializeIndex];
        }
    }



	#region Abstract Methods API

	protected override void SeekTarget(List<List<AbstractTile>> candidates)
	{
	}

	/// <summary>
	/// Runs the action by switching the state machine to its action state, whose entry starts
	/// LogicChain.
	/// </summary>
	protected override void DoAction()
	{
		ChangeStateToAction ();
	}

    #endregion

    #region To raise die event

    /// <summary>
    /// Runs the base death logic, then the character's death sound, animation and OnDead event, and
    /// finally moves to the dead state.
    /// </summary>
    public override void Die()
    {
        base.Die();
        myCharacterBehaviour.Die();
        ChangeStateToDead();
    }
    
    #endregion

    #region Own methods
	private IEnumerator LogicChain()
	{
		List<AbstractTile> allTilesWithTheColor = null;

        // Actions and the counter panel stay locked from here until the recolor and stability
        // check finish.
        actionController.Disable();
        uiCounterPanel.BlockUIPanel();
        DoAnimation();

        yield return null;

        allTilesWithTheColor = GetAllTilesWithTheSpecifiedColor();

        yield return StartCoroutine(ChangeColorToSpecifiedTiles(allTilesWithTheColor));
        // Called after the wait that follows recoloring.
        Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();

		actionController.Enable ();
        uiCounterPanel.UnBlockUIPanel();
        ChangeStateToIdle();
	}

    /// <summary>
    /// Get all tiles with the specified color.
    /// </summary>
    /// <returns>The all tiles with the specified color.</returns>
	private List<AbstractTile> GetAllTilesWithTheSpecifiedColor()
	{
        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
		List<AbstractTile> AllTilesWithTheColor = new List<AbstractTile> ();
        
        for (int i = 0; i < boardData.numRows; i++)
        {
            for (int j = 0; j < boardData.numColumns; j++)
            {
                // Board cells and their tiles can be null. Tiles that cannot hold a color are
                // skipped even if their tileColor matches.
                if (boardData[i, j] != null 
                    && boardData[i, j].Tile != null 
                    && boardData[i, j].Tile.canHaveColor 
                    && boardData[i, j].Tile.tileColor == colorToChange)
                {
                    AllTilesWithTheColor.Add(boardData[i, j].Tile);                    
                }
            }
        }

		return AllTilesWithTheColor;
	}

	private IEnumerator ChangeColorToSpecifiedTiles(List<AbstractTile> tiles)
	{
		foreach(AbstractTile tile in tiles)
		{
			// The data color always changes. Graphics are updated only through the renderer
			// controller or, for a MetalGemBlocker, through its caged inner tile. Other tiles get
			// no graphics update here.
			tile.tileColor = changeToColor;

            if (tile.tileGraphicController.rendererController != null)
            {
                tile.tileGraphicController.ForceUpdateGraphics(changeToColor);
            }
            else if (tile.tileType == Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileByName("MetalGemBlocker"))
            {
                MetalGemBlockerTile nextTile = tile as MetalGemBlockerTile;
                nextTile.tileColor = changeToColor;
                nextTile.GetInnerTileInCage().tileGraphicController.ForceUpdateGraphics(changeToColor);
            }           
		}
        // A single wait for the whole batch, not one per tile.
        yield return new WaitForSeconds(afterConversionWaitTime);
	}

	#endregion



	
	#region state action

	protected override void InitActionState()
	{

	}

	protected override void EnterActionState(Hashtable _parameters)
	{
		// Hints are stopped before the coroutine starts, so they do not run during the recolor.
		Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this, false);
		StartCoroutine (LogicChain());
	}

	protected override void UpdateActionState()
	{

	}

	/// <summary>
	/// Raising OnCharacterDone here means listeners hear it whenever the action state is left,
	/// including the switch to idle at the end of LogicChain.
	/// </summary>
	protected override void ExitActionState(ElmeNex.StatesMachine.FSM.FSMState _nextState)
	{
		myCharacterBehaviour.RaiseOnCharacterDone();
	}
	#endregion
	
}
