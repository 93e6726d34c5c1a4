using System;
using System.Collections.Generic;
using System.Linq;
using Core.Json.Levels;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The characters of Jakku's levels, each in its shipped level played in scene 3_Game as LevelPlayTests builds
    /// it: the layout loads the characters the level names, their turns come after the player's moves, and their
    /// actions change the board.
    /// </summary>
    public class JakkuCharacterTests
    {
        const int UnkarLevel = 33;
        const int SteelpeckerLevel = 34;
        const int ReyLevel = 35;
        const int TeedoNetLevel = 36;

        /// <summary>Plays the level until the character's turn has ended, handing back the cells its turn targeted.</summary>
        static List<AbstractBoardPiece> PlayUntilTheTurnOf(Scene scene, string character, Action<List<AbstractBoardPiece>> onFinished)
        {
            List<AbstractBoardPiece> targets = null;
            bool finished = false;
            SelectTargetsBaseBehaviourActor.OnTargetsSelected += t => targets = targets ?? t.ToList();
            AbstractBaseBehaviour.OnActionFinished += b =>
            {
                if (!finished && b.myCharacterBehaviour.name == character && b == b.myCharacterBehaviour.Behaviour)
                {
                    finished = true;
                    onFinished(targets);
                }
            };
            for (int moves = 0; moves < 4 && !finished; moves++)
            {
                scene.PlayAMove();
                scene.RunUntil(() => finished || scene.Manager.tileSwitchInput.IsInputEnabled() && scene.Logic.IsBoardStable, "the board did not come to rest");
            }
            scene.RunUntil(() => finished, character + " took no turn");
            scene.PlayUntilStable();
            return targets;
        }

        [Fact]
        public void Unkar_ThrowsJunkOnTheGoalsTiles_AndHisJunkThrowerOnOtherTiles()
        {
            Scene scene = Scene.Play("Jakku", UnkarLevel);
            scene.PlayUntilStable();
            CharacterBehaviour unkar = UnityEngine.Object.FindObjectsOfType<CharacterBehaviour>().Single(c => c.name == "unkar-character");
            Dictionary<AbstractBoardPiece, int> colours = null;
            List<AbstractTile> landed = null;
            SelectTargetsBaseBehaviourActor.OnTargetsSelected += t => colours = t.ToDictionary(p => p, p => p.Tile.tileColor);

            // Every two moves Unkar picks two of the goal's gems, throws, and junk lands on them.
            List<AbstractBoardPiece> targets = PlayUntilTheTurnOf(scene, "unkar-character", t => landed = t.Select(p => p.Tile).ToList());
            Assert.Equal(2, targets.Count);
            Assert.All(colours.Values, c => Assert.Equal(1, c));
            Assert.All(landed, t => Assert.IsType<MetalBlockerTile>(t));
            Assert.Contains("0:Action", unkar.myAnimator.PlayedStates);

            // Every three moves his junk thrower throws junk onto two more of the board's gems.
            List<AbstractBoardPiece> junk = scene.Grid.GetAllPieces().Where(p => p.Tile is MetalBlockerTile).Cast<AbstractBoardPiece>().ToList();
            PlayUntilTheTurnOf(scene, "unkarjunk-character", t => { });
            scene.RunUntil(() => scene.Grid.GetAllPieces().Any(p => p.Tile is MetalBlockerTile && !junk.Contains(p)), "no junk landed");
        }

        [Fact]
        public void Steelpecker_PecksAnImmortalBlockerAwayEachTurn_AndDiesWhenNoneIsLeft()
        {
            Scene scene = Scene.Play("Jakku", SteelpeckerLevel);
            scene.PlayUntilStable();
            CharacterBehaviour steelpecker = UnityEngine.Object.FindObjectsOfType<CharacterBehaviour>().Single(c => c.name == "steelpecker-character");
            Func<int> blockers = () => scene.Grid.GetAllTilesInBoard().Count(t => t.tileType == 9);
            List<CharacterBehaviour> dead = new List<CharacterBehaviour>();
            CharacterBehaviour.OnDead += dead.Add;
            Assert.Equal(3, blockers());

            // Each turn he flies to one of the immortal blockers and pecks it away; its cell fills again.
            PlayUntilTheTurnOf(scene, "steelpecker-character", t => { });
            Assert.Equal(2, blockers());
            Assert.DoesNotContain(scene.Grid.GetAllPieces(), p => p.Tile == null);

            PlayUntilTheTurnOf(scene, "steelpecker-character", t => { });
            PlayUntilTheTurnOf(scene, "steelpecker-character", t => { });
            Assert.Equal(0, blockers());
            Assert.Equal(new[] { steelpecker }, dead);
            Assert.Same(steelpecker.Behaviour.deadState, steelpecker.Behaviour.fsm.GetCurrentState());
        }

        [Fact]
        public void Rey_ThrowsScrapsThatLandAsPortionsInTheTopRows()
        {
            Scene scene = Scene.Play("Jakku", ReyLevel);
            scene.PlayUntilStable();
            CharacterBehaviour rey = UnityEngine.Object.FindObjectOfType<CharacterBehaviour>();
            Assert.Equal("rey-character", rey.name);
            Assert.Empty(scene.Grid.GetAllTilesInBoard().OfType<DropTile>());
            List<AbstractBoardPiece> landed = new List<AbstractBoardPiece>();
            Match3TurnDirector.OnTileCreated += t => { if (t is DropTile) landed.Add(t.BoardPiece); };

            // Every two moves Rey launches scraps at two cells of the top rows, where they land as portions to bring down.
            List<AbstractBoardPiece> targets = PlayUntilTheTurnOf(scene, "rey-character", t => { });
            Assert.Equal(2, targets.Count);
            Assert.All(targets, p => Assert.InRange(p.BoardPosition.row, 0, 1));
            Assert.Equal(targets, landed);
            Assert.Equal(2, scene.Grid.GetAllTilesInBoard().OfType<DropTile>().Count(t => t.tileType == 15));
            Assert.Contains("0:Launch", rey.myAnimator.PlayedStates);
        }

        [Fact]
        public void TeedoNet_LaunchesHisNet_AndItsNetsCageTheGemsHePicked()
        {
            Scene scene = Scene.Play("Jakku", TeedoNetLevel);
            scene.PlayUntilStable();
            CharacterBehaviour teedo = UnityEngine.Object.FindObjectOfType<CharacterBehaviour>();
            Dictionary<AbstractBoardPiece, AbstractTile> gems = null;
            List<AbstractTile> landed = null;
            SelectTargetsBaseBehaviourActor.OnTargetsSelected += t => gems = t.ToDictionary(p => p, p => p.Tile);

            // Every two moves Teedo picks three gems and launches his net; a net lands on each and cages the gem.
            List<AbstractBoardPiece> targets = PlayUntilTheTurnOf(scene, "teedonet-character", t => landed = t.Select(p => p.Tile).ToList());
            Assert.Equal(3, targets.Count);
            Assert.Contains("0:Launch", teedo.myAnimator.PlayedStates);
            for (int i = 0; i < targets.Count; i++)
            {
                MetalGemBlockerTile net = Assert.IsType<MetalGemBlockerTile>(landed[i]);
                Assert.Same(gems[targets[i]], net.GetInnerTileInCage());
            }
        }
    }
}
