/*
 * Declares a spawner that keeps the probability-based spawning of its base class unchanged.
 */
using ObnoNex.AppManager;
using ObnoNex.Missions.Data;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers
{
	public class DroppersTileSpawnerController : ProbabilitySpawnerController
	{
		public DroppersTileSpawnerController() : base()
		{

		}
	}
}
