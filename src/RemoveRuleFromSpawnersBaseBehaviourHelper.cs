/*
 * When the sibling RecolectTilesOfTypeBaseBehaviourActor reports a recollection, strips matching
 * rule entries from the spawn rules of every tile spawner on the current board. An entry matches a
 * sender data item by color, optionally limited to type 0 tiles. When isByColor is false, it
 * matches by tile type instead.
 */
using UnityEngine;
using System.Collections.Generic;
using ElmeNex;
using ElmeNex.Core.Utils;

[RequireComponent(typeof(BaseBehaviour))]
public class RemoveRuleFromSpawnersBaseBehaviourHelper:AbstractBaseBehaviourHelper
{
	public List<SpecificSenderData> toRemoveFromSpawnersData;

	//helpers
	RecolectTilesOfTypeBaseBehaviourActor recollect;

	protected override void Awake ()
	{
		base.Awake ();

		// The actor is fetched from the same GameObject, and nothing requires it to be there, so
		// its presence is a precondition.
		recollect = GetComponent<RecolectTilesOfTypeBaseBehaviourActor>();
		recollect.OnRecollect+=HandleOnRecollected;
	}

	void OnDestroy ()
	{
		recollect.OnRecollect-=HandleOnRecollected;
	}
	#region EventHandlers
	void HandleOnRecollected ()
	{
		RemoveRuleEntriesFromSpawners();
	}
	#endregion

	void RemoveRuleEntriesFromSpawners()
	{
		RuleEntry entry=null;
		BoardData data = Singleton<Match3Manager>.Instance.boardData;
		foreach( TileSpawnerBehavior behaviour in TileSpawnerBehavior.allTileSpawners )
		{
			if( behaviour.boardPiece.Board==data )
			{
				foreach( SpecificSenderData sSender in toRemoveFromSpawnersData )
				{
					foreach( TileSpawnRule rule in behaviour.tileSpawnRules )
					{
						// Entries are walked from the end so that RemoveAt never skips the entry
						// after a removed one; with [A,B,C], removing index 2 leaves indexes 1 and
						// 0 unchanged.
						for( int r = rule.ruleEntries.Count-1 ; r >= 0 ; r-- )
						{
							entry = rule.ruleEntries[r];
							if( sSender.isByColor )
							{
								if( sSender.specificColor == entry.RuleTileColor )
								{
									if( sSender.ifByColorOnlyNormals )
									{
										if( entry.RuleTileType==0 )
										{
											rule.ruleEntries.RemoveAt(r);
										}
									}
									else
									{
										rule.ruleEntries.RemoveAt(r);
									}
								}
							}
							else
							{
								if( entry.RuleTileType == sSender.tileType )
								{
									rule.ruleEntries.RemoveAt(r);
								}
							}
						}
					}
				}
			}
		}
	}
}
