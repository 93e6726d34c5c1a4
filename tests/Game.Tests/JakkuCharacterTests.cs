using System;
using System.Collections.Generic;
using System.Linq;
using Core.Json.Levels;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The characters of Jakku's levels, each in its shipped level played in scene 3_Game as LevelPlayTests builds
    /// it: the layout loads the character the level names, its turn comes after the player's moves, and its action
    /// changes the board.
    /// </summary>
    public class JakkuCharacterTests
    {
        const int UnkarLevel = 30;

        readonly ITestOutputHelper output;
        public JakkuCharacterTests(ITestOutputHelper output) { this.output = output; }

        /// <summary>The level's place in the chapter's list, as the map and the BlackBoard count it.</summary>
        static int Place(int number)
        {
            return Array.IndexOf(LevelDataController.GetCoreNamesFromChapter(LevelDataController.GetChaptersObject(), "Jakku"), "Jakku " + number) + 1;
        }

        [Fact]
        public void Scratch()
        {
            Scene scene = Scene.Play("Jakku", Place(UnkarLevel));
            scene.PlayUntilStable();
            foreach (CharacterBehaviour c in UnityEngine.Object.FindObjectsOfType<CharacterBehaviour>()) output.WriteLine(c.name + " " + c.Behaviour);
            List<string> turns = new List<string>();
            AbstractBaseBehaviour.OnActionStarted += b => turns.Add("Started " + b.myCharacterBehaviour.name);
            AbstractBaseBehaviour.OnActionFinished += b => turns.Add("Finished " + b.myCharacterBehaviour.name);
            for (int i = 0; i < 6; i++)
            {
                scene.PlayAMove();
                scene.PlayUntilStable();
                output.WriteLine("move " + i + ": " + string.Join(", ", turns) + " junk " + scene.Grid.GetAllTilesInBoard().Count(t => t is MetalBlockerTile));
            }
        }
    }
}
