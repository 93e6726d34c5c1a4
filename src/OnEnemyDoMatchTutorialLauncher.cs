using System;
using System.Collections.Generic;

/// <summary>
/// Counts matches that destroy the tile the enemy last moved, and plays the tutorial items when
/// that count reaches enemyMatchNumber. OnEnemyMoved records the tile and the next OnDestroyMatch
/// consumes it.
/// </summary>
public class OnEnemyDoMatchTutorialLauncher : AbstractTutorialLauncher
{

    public Int32 enemyMatchNumber = 1;

    private int currentEnemyMatchNumber;
    
    private AbstractTile lastEnemyTile;

    private void Awake()
    {
        BattleMatcherController.OnEnemyMoved += HandleOnEnemyMoved;
        Match3Logic.OnDestroyMatch += HandleOnDestroyMatch;
    }

    private void OnDestroy()
    {
        BattleMatcherController.OnEnemyMoved -= HandleOnEnemyMoved;
        Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
    }

    private void HandleOnEnemyMoved(AbstractTile tile)
    {
        lastEnemyTile = tile;
    }

    private void HandleOnDestroyMatch(List<AbstractTile> match)
    {
        if (lastEnemyTile != null && match.Contains(lastEnemyTile))
        {
            currentEnemyMatchNumber++;
            // The test is equality, so 0 or a negative value never fires. For example, 2 fires on
            // the second enemy-tile match.
            if (currentEnemyMatchNumber == enemyMatchNumber)
            {
                Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
                BattleMatcherController.OnEnemyMoved -= HandleOnEnemyMoved;

                PlayTutorialItems();
            }
        }
        // Cleared after every match, so each enemy move counts at most once and a later unrelated
        // match cannot reuse an old tile.
        lastEnemyTile = null;
    }
}
