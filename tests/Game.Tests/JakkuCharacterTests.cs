using System;
using System.Collections.Generic;
using System.Linq;
using Core.Json.Levels;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.UI;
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
        const int SteelpeckerLevel = 31;
        const int TeedoNetLevel = 33;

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
            Scene scene = Scene.Play("Jakku", Place(TeedoNetLevel));
            scene.PlayUntilStable();
            foreach (CharacterBehaviour c in UnityEngine.Object.FindObjectsOfType<CharacterBehaviour>()) output.WriteLine(c.name + " " + c.Behaviour);
            List<string> turns = new List<string>();
            AbstractBaseBehaviour.OnActionStarted += b => turns.Add("Started " + b.myCharacterBehaviour.name);
            AbstractBaseBehaviour.OnActionFinished += b => turns.Add("Finished " + b.myCharacterBehaviour.name);
            for (int i = 0; i < 2; i++)
            {
                scene.PlayAMove();
                scene.PlayUntilStable();
                output.WriteLine("move " + i + ": " + string.Join(", ", turns) + " cages " + string.Join(";", scene.Grid.GetAllTilesInBoard().OfType<MetalGemBlockerTile>().Select(t => t.BoardPiece.BoardPosition + "/" + t.tileColor + "/" + (t.GetInnerTileInCage() == null ? "-" : t.GetInnerTileInCage().tileColor.ToString()))) + " blockers " + scene.Grid.GetAllTilesInBoard().Count(t => t.tileType == 9) + " empty " + scene.Grid.GetAllPieces().Count(p => p.Tile == null));
            }
            List<CharacterBehaviour> dead = new List<CharacterBehaviour>();
            CharacterBehaviour.OnDead += dead.Add;
            while (scene.Moves.RemainingMoves > 1 && !scene.Events.Contains("WinGame") && dead.Count == 0) { scene.PlayTheBiggestMove(); scene.RunUntil(() => scene.Events.Contains("WinGame") || (scene.Logic.CanPlayerMove && scene.Logic.IsBoardStable && !scene.Logic.IsBoardActive() && scene.Manager.tileSwitchInput.IsInputEnabled()), "rest"); }
            output.WriteLine("life " + UnityEngine.Object.FindObjectOfType<ObnoNex.Game.WorldRepresentation.Characters.Conditions.CharacterDestroyTilesCondition>().tilePair.current + " dead " + string.Join(",", dead.Select(d => d.name + " " + d.Behaviour.fsm.GetCurrentState().GetType().Name)) + " moves " + scene.Moves.RemainingMoves);
            CharacterBehaviour ch = UnityEngine.Object.FindObjectOfType<CharacterBehaviour>();
            HeadlessHost.Advance(3f); output.WriteLine("win " + scene.Events.Contains("WinGame") + " net " + ch.transform.Find("Behaviour/Net").gameObject.activeSelf);
            output.WriteLine("state " + ch.Behaviour.fsm.GetCurrentState().GetType().Name + " anim " + string.Join(",", ch.myAnimator.PlayedStates));
            if (!scene.Events.Contains("WinGame")) Leave(scene);
        }

        /// <summary>The player spends the level's moves and gives up: the level is lost and left with no exception.</summary>
        static void Leave(Scene scene)
        {
            while (scene.Moves.RemainingMoves > 1)
            {
                scene.PlayAMove();
                scene.PlayUntilStable();
            }
            scene.PlayAMove();
            scene.RunUntil(() => WindowManager.Instance.CurrentPopup != null && WindowManager.Instance.CurrentPopup.WindowId == WindowId.SoftLosePopup && WindowManager.Instance.IsReady, "no more moves were offered");
            Tap("Quit");
            scene.RunUntil(() => WindowManager.Instance.CurrentPopup != null && WindowManager.Instance.CurrentPopup.WindowId == WindowId.LosePopup && WindowManager.Instance.IsReady, "the lose popup did not open");
            Tap("Exit");
            scene.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "2_DroidBay", "the level was not left");
            HeadlessHost.Step(10);
            Assert.Empty(HeadlessHost.Exceptions);
        }

        static void Tap(string button)
        {
            HeadlessHost.Step(1);
            Transform found = WindowManager.Instance.CurrentPopup.GameObject.GetComponentsInChildren<Transform>().First(t => t.name == button);
            found.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
    }
}
