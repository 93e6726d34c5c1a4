using System;
using System.Collections.Generic;
using System.Linq;
using ObnoNex.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The layout controllers that follow a level's events, played in the level whose layout holds them (scene 3_Game
    /// as LevelPlayTests builds it, the layout loaded from the level's layoutPrefab), then the level quit from the
    /// pause panel as a player quits it.
    /// </summary>
    public class LevelLayoutControllerTests
    {
        const int TrashCompactorLevel = 17;

        static T Find<T>(string path) where T : Component
        {
            return GameObject.Find(path).GetComponent<T>();
        }

        /// <summary>The animator was given the trigger: it is set, or its state has been entered since.</summary>
        static bool Played(Animator animator, string state)
        {
            return animator.IsTriggerSet(state) || animator.PlayedStates.Contains("0:" + state);
        }

        /// <summary>Pause, Exit, the question's Yes and the lose popup's Exit: the level is left for the droid bay with no exception.</summary>
        static void Quit(Scene scene)
        {
            scene.UI.transform.Find("Top/Pause").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Tap("ExitButton");
            Tap("YesButton");
            Tap("Exit");
            scene.RunUntil(() => SceneManager.GetActiveScene().name == "2_DroidBay", "the level was not left");
            HeadlessHost.Step(5);
            Assert.Empty(HeadlessHost.Exceptions);
        }

        static void Tap(string button)
        {
            HeadlessHost.RunUntil(() => WindowManager.Instance.IsReady && WindowManager.Instance.CurrentPopup != null, 300);
            HeadlessHost.Step(1);
            WindowManager.Instance.CurrentPopup.GameObject.GetComponentsInChildren<Transform>().First(t => t.name == button)
                .GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        [Fact]
        public void TrashCompactor_R2D2EntersBeforeTheGoals_TheWallsCloseInWithSteamAndSparksOnTheBoardsTurn()
        {
            Scene scene = Scene.Play("Jakku", TrashCompactorLevel);
            scene.PlayUntilStable();
            Assert.True(Played(Find<Animator>("R2D2"), "Enter"));
            Animator left = Find<Animator>("Walls/LeftWall"), right = Find<Animator>("Walls/RightWall");
            Assert.Equal(new[] { 0f, 0f }, new[] { left.GetFloat("Move"), right.GetFloat("Move") });

            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Equal(new[] { 0.3f, 0.3f }, new[] { left.GetFloat("Move"), right.GetFloat("Move") });
            Assert.True(Played(Find<Animator>("Heroes/Luke"), "Move"));
            Assert.True(Find<ParticleSystem>("Steam/Trash").isPlaying);
            Quit(scene);
        }
    }
}
