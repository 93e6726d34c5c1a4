/*
 * Adds a percentage roll to the base spawn checks; the roll runs only after those checks pass.
 */
using Extensions.Match3Engine.Match3Code.Spawn;
using ElmeNex.Core.Utils;
using System;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers
{
	public class ProbabilitySpawnerController : SpecificTileSpawnerController
	{
		[Range(0, 100)]
		public int probability = 100;

		public ProbabilitySpawnerController() : base()
		{ }

		protected override bool CanSpawn()
		{
			bool b = base.CanSpawn();
			return b && CanSpawnByProbability();
		}

		protected virtual bool CanSpawnByProbability()
		{
			// The integer overload returns 1 to 99, so a probability of 100 always passes and 0
			// never does.
			float value = UnityEngine.Random.Range(1, 100);

			return value <= probability;
		}
	}
}
