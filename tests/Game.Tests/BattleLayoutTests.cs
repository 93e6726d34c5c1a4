using System;
using System.Collections.Generic;
using System.Linq;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;
using ObnoNex.Game.WorldRepresentation.Layout;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The battle levels' layouts, each loaded with its level in scene 3_Game as LevelPlayTests builds it: the
    /// layout's battle controller drives the actors its loaders placed as the battle's turns change and at the win,
    /// the actors' animator states (their DirectorActions) reporting the hits back to it.
    /// </summary>
    public class BattleLayoutTests
    {
        const int TeedoBattleLevel = 10;
        const int ScavengersBattleLevel = 27;
        const int AirBattleLevel = 8;

        static BattleActorController Actor(string loader)
        {
            BaseLayout layout = UnityEngine.Object.FindObjectOfType<BaseLayout>();
            return layout.GetComponentsInChildren<ActorLoader>().Single(l => l.name == loader).GetComponentInChildren<BattleActorController>();
        }

        static bool Played(BattleActorController actor, string state)
        {
            return LevelPlayTests.Played(actor.myAnimator, state);
        }

        static ParticleSystem HitParticle(BattleActorController actor)
        {
            return actor.ParticlesDummy.Find("Hit").GetComponent<ParticleSystem>();
        }

        /// <summary>
        /// The player takes the most pieces a move can take from the board, until the condition holds once the turn
        /// is back with the player (or the level is won).
        /// </summary>
        static void PlayUntil(Scene scene, Func<bool> done)
        {
            scene.PlayUntilStable();
            while (!done() && !scene.Windows.Contains("WinPopup"))
            {
                List<PossibleMatch> moves = new List<PossibleMatch>();
                scene.Manager.matchesController.FindPossibleMatches(ref moves, true);
                PossibleMatch move = moves.OrderByDescending(m => m.matcheableTiles.Count(t => ((BattleBoardPiece)t.BoardPiece).ownedBy != BattleBoardPiece.PieceOwnedBy.player))
                    .ThenByDescending(m => m.matcheableTiles.Count).First();
                scene.Play(move);
                scene.RunUntil(() => scene.Windows.Contains("WinPopup") || (scene.Logic.IsBoardStable && !scene.Logic.IsBoardActive()
                    && scene.Manager.tileSwitchInput.IsInputEnabled()), "the turn did not come back to the player");
            }
        }

        [Fact]
        public void BattleLevels_TheirActorsAttackAndShowTheirHitsAsTheTurnsChange_TheTieFightersGoDownAfterTheWin()
        {
            // Jakku 10, Rey against Teedo: Teedo attacks on his turn and his blow hits Rey; on the player's turn Rey
            // attacks and hits Teedo, and the layout's rescuing Teedo cuts. Each fighter shows its hit particle.
            Scene scene = Scene.Play("Jakku", TeedoBattleLevel);
            List<BattleController.TurnStates> turns = new List<BattleController.TurnStates>();
            BattleController.OnTurnChanged += turns.Add;
            PlayUntil(scene, () => turns.Contains(BattleController.TurnStates.playerTurn));
            BattleActorController rey = Actor("ReyBattle"), teedo = Actor("TeedoBattle");
            Assert.True(Played(teedo, "Attack") && Played(rey, "Hit") && Played(rey, "Attack") && Played(teedo, "Hit"));
            TeedoRescueHeroicController rescue = UnityEngine.Object.FindObjectOfType<TeedoRescueHeroicController>();
            Assert.True(LevelPlayTests.Played(rescue.myAnimator, "isCutting"));
            scene.RunUntil(() => HitParticle(rey).isPlaying && HitParticle(teedo).isPlaying, "the hit particles were not played");
            scene.QuitFromThePauseMenu();

            // Jakku 27, Rey and BB-8 against two henchmen: Rey hits the first on the player's turns; either henchman
            // attacks on the enemy's, the first hitting Rey, the second BB-8.
            scene = Scene.Play("Jakku", ScavengersBattleLevel);
            PlayUntil(scene, () => Played(Actor("Henchman1"), "Attack") && Played(Actor("Henchman2"), "Attack"));
            rey = Actor("ReyBattle");
            BattleActorController bb8 = Actor("BB8Battle"), henchman1 = Actor("Henchman1"), henchman2 = Actor("Henchman2");
            Assert.True(Played(rey, "Attack") && Played(henchman1, "Hit") && Played(rey, "Hit") && Played(bb8, "Hit"));
            scene.RunUntil(() => HitParticle(henchman1).isPlaying && HitParticle(rey).isPlaying && HitParticle(bb8).isPlaying, "the hit particles were not played");
            Assert.False(HitParticle(henchman2).isPlaying);
            scene.QuitFromThePauseMenu();

            // Takodana 8, the X-wing against two TIE fighters: its engine glows, it shoots left or right, hitting the
            // TIE on that side; a TIE's attack hits it. Six seconds after the win it shoots both down: each goes off
            // to its side in an explosion; three seconds later it cheers.
            scene = Scene.Play("Takodana", AirBattleLevel);
            float won = -1f;
            Match3Logic.OnWinGame += () => won = Time.time;
            PlayUntil(scene, () => false);
            BattleActorController xwing = Actor("XWing"), tie1 = Actor("TieFighter1"), tie2 = Actor("TieFighter2");
            Material engine = xwing.GetComponentInChildren<EngineController>().meshRenderer.materials[1];
            Assert.Equal(1f, engine.GetFloat("_Intensity"));
            Assert.True(Played(xwing, "AttackLeft") && Played(tie1, "Hit") && Played(xwing, "AttackRight") && Played(tie2, "Hit"));
            Assert.True((Played(tie1, "Attack") || Played(tie2, "Attack")) && Played(xwing, "Hit"));
            Vector3 tie1At = tie1.transform.position, tie2At = tie2.transform.position;
            int cheers = xwing.myAnimator.PlayedStates.Count(s => s == "0:Win");
            Func<BattleActorController, bool> exploding = tie => tie.ParticlesDummy.Find("Explosion") != null && tie.ParticlesDummy.Find("Explosion").GetComponent<ParticleSystem>().isPlaying;
            scene.RunUntil(() => exploding(tie1) && exploding(tie2), "the TIE fighters were not shot down");
            Assert.True(Time.time >= won + 6f);
            scene.RunUntil(() => tie1.transform.position.x <= tie1At.x - 100f && tie2.transform.position.x >= tie2At.x + 150f, "the TIE fighters did not go off");
            Assert.True(Played(tie1, "Destroy") && Played(tie2, "Destroy"));
            scene.RunUntil(() => xwing.myAnimator.PlayedStates.Count(s => s == "0:Win") > cheers, "the X-wing did not cheer");
            LevelPlayTests.Click(WindowId.WinPopup, "Continue");
            scene.RunUntil(() => SceneManager.GetActiveScene().name == "2_DroidBay", "the level was not left");
            HeadlessHost.Step(30);
            Assert.Empty(HeadlessHost.Exceptions);
        }

        [Fact]
        public void ABattleEnemyActingEverySecondMove_LeavesTheBoardToThePlayerAfterTheFirst_AndTakesItsTurnAfterTheSecond()
        {
            // Jakku 10 with Teedo set to act every second move: the first move passes him no turn, so the board comes
            // back to the player with no turn change; the second move gives him his turn.
            Scene scene = Scene.Play("Jakku", TeedoBattleLevel);
            scene.PlayUntilStable();
            UnityEngine.Object.FindObjectOfType<BattleController>().turnsBeforeActing = 2;
            List<BattleController.TurnStates> turns = new List<BattleController.TurnStates>();
            BattleController.OnTurnChanged += turns.Add;
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Empty(turns);
            scene.PlayAMove();
            scene.RunUntil(() => turns.Contains(BattleController.TurnStates.playerTurn), "the enemy's turn did not come and go");
            Assert.Equal(BattleController.TurnStates.enemyTurn, turns[0]);
            scene.QuitFromThePauseMenu();
        }
    }
}
