using System.Collections.Generic;
using System.Linq;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The Millennium Falcon's chase over Jakku: a tie fighter shooting at the board and the Falcon shooting at the tie
    /// fighter, as level characters (Jakku 31: their prefabs, BaseBehaviour actors) and as V2 characters (Jakku 32: their
    /// CharacterAnimator models, called by the actions of their charactersV2). The levels are played through the
    /// program's own loading, the player's moves as touches.
    /// </summary>
    public class ShooterCharacterTests
    {
        const int ChaseLevel = 31;
        const int ChaseV2Level = 32;

        static List<string> ListenToTurnsEnded()
        {
            var turns = new List<string>();
            AbstractBaseBehaviour.OnActionFinished += b => turns.Add(b.transform.parent.name);
            return turns;
        }

        static Character V2Character(string name)
        {
            return Object.FindObjectsOfType<Character>().Single(c => c.characterName == name);
        }

        static void PlayMoves(Scene scene, int moves)
        {
            for (int move = 0; move < moves; move++)
            {
                scene.PlayAMove();
                scene.PlayUntilStable();
            }
        }

        [Fact]
        public void TieFighter_EveryTwoMovesFliesOverTheBoard_AndItsShotDestroysTheTileItTargeted()
        {
            // Jakku 31: on its turn it leaves, its flight passes over the tile it targeted and its shot destroys it.
            Scene scene = Scene.Play("Jakku", ChaseLevel);
            scene.PlayUntilStable();
            List<string> turns = ListenToTurnsEnded();
            AbstractBoardPiece targeted = null;
            AbstractTile target = null;
            SelectTargetsBaseBehaviourActor.OnTargetsSelected += pieces => { targeted = pieces.Single(); target = targeted.Tile; };
            PlayMoves(scene, 1);
            Assert.Null(targeted);
            scene.PlayAMove();
            scene.RunUntil(() => turns.Contains("tiefighter-character"), "the tie fighter took no turn");
            scene.PlayUntilStable();
            Assert.True(target == null, "the targeted tile was not destroyed");
            Assert.NotNull(targeted.Tile);
            Assert.Contains("0:Exit", GameObject.Find("tiefighter-character/Model").GetComponent<Animator>().PlayedStates);

            // Jakku 32: it finds a tile, flies over the board to it and shoots; the tile on that cell is destroyed.
            scene = Scene.Play("Jakku", ChaseV2Level);
            scene.PlayUntilStable();
            CharacterActions tie = V2Character("TieFighter").Actions;
            ActionsGroup attack = (ActionsGroup)tie.CurrentAction;
            PlayMoves(scene, 1);
            Assert.Null(tie.GetTemporalData("TileToAttack"));
            // The board moved, once the tile is found, so that the cell targeted stands at the world origin: it is
            // attacked all the same.
            AbstractAction find = ((ActionsGroup.ActionsGroupData)attack.data).actions.Single(a => a.data.actionName == "FindTarget");
            Vector3 origin = Vector3.one;
            find.OnFinishAction += () =>
            {
                Vector2 found = (Vector2)tie.GetTemporalData("TileToAttack");
                scene.Manager.ActiveBoard.transform.position -= scene.Grid[(int)found.y, (int)found.x].transform.position;
                origin = scene.Grid[(int)found.y, (int)found.x].transform.position;
            };
            scene.PlayAMove();
            scene.RunUntil(() => attack.CurrentAction.data.actionName == "DestroyTarget", "the tie fighter did not attack");
            Assert.Equal(Vector3.zero, origin);
            Vector2 cell = (Vector2)tie.GetTemporalData("TileToAttack");
            AbstractTile shot = scene.Tile((int)cell.y, (int)cell.x);
            Assert.True(shot != null);
            scene.RunUntil(() => shot == null, "the tile shot at was not destroyed");
            scene.PlayUntilStable();
        }

        [Fact]
        public void MilleniumFalcon_EveryThreeMovesShootsTheTieFighter_PuttingOffItsShot_OrMakingItEvadeThenLeave()
        {
            // Jakku 31: its shot misses the tie fighter, which evades, and sets the tie fighter's count back: it
            // shoots after the fifth move instead of the fourth.
            Scene scene = Scene.Play("Jakku", ChaseLevel);
            scene.PlayUntilStable();
            List<string> turns = ListenToTurnsEnded();
            CharacterBehaviour tieFighter = GameObject.Find("tiefighter-character").GetComponent<CharacterBehaviour>();
            PlayMoves(scene, 2);
            scene.PlayAMove();
            scene.RunUntil(() => turns.Contains("milleniumfalcon-character"), "the Falcon took no turn");
            scene.PlayUntilStable();
            Assert.Equal(new[] { "tiefighter-character", "milleniumfalcon-character" }, turns);
            Assert.Contains("0:Evade", tieFighter.myAnimator.PlayedStates);
            Assert.Equal("0/2", tieFighter.Behaviour.uiCounterPanel.score.text);
            PlayMoves(scene, 1);
            Assert.Equal(2, turns.Count);
            scene.PlayAMove();
            scene.RunUntil(() => turns.Count == 3, "the tie fighter took no turn");
            Assert.Equal("tiefighter-character", turns[2]);

            // Jakku 32: at its first shot the tie fighter evades, at its second it is destroyed and leaves the level.
            scene = Scene.Play("Jakku", ChaseV2Level);
            scene.PlayUntilStable();
            Character tie = V2Character("TieFighter");
            PlayMoves(scene, 3);
            scene.RunUntil(() => tie.Actions.CurrentAction.data.actionName == "Evade", "the tie fighter did not evade");
            scene.PlayUntilStable();
            PlayMoves(scene, 2);
            scene.PlayAMove();
            scene.RunUntil(() => tie == null, "the tie fighter did not leave");
            Assert.True(V2Character("MilleniumFalcon") != null);
        }
    }
}
