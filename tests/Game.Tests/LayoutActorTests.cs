using System.Collections.Generic;
using System.Linq;
using ObnoNex.Game.WorldRepresentation;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;
using ObnoNex.Game.WorldRepresentation.Layout;
using ObnoNex.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The layout controllers and actors of the shipped layouts, played in their levels: the Peckers and the Falcon of
    /// Jakku 2, the walkers of Takodana's bar, the steel pecker in the board extender's board, the free fall's celebration.
    /// </summary>
    public class LayoutActorTests
    {
        const int Jakku2 = 2;
        const int Jakku4 = 4;
        const int BoardExtenderLevel = 16;
        const int Takodana1 = 1;

        /// <summary>The actor the loader of that name placed in the level's layout.</summary>
        static GameObject Actor(string loader)
        {
            ActorLoader found = Object.FindObjectOfType<BaseLayout>().GetComponentsInChildren<ActorLoader>().Single(l => l.name == loader);
            Assert.True(found.Loaded, loader);
            return found.transform.GetChild(found.transform.childCount - 1).gameObject;
        }

        /// <summary>A finger put on the object and lifted, as the event system delivers it to what its raycasters find there first.</summary>
        static void Tap(Camera camera, Transform target)
        {
            var pointer = new PointerEventData(EventSystem.current) { position = camera.WorldToScreenPoint(target.position) };
            var hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, hits);
            Assert.Same(target.gameObject, hits.First().gameObject);
            ExecuteEvents.ExecuteHierarchy(hits[0].gameObject, pointer, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(hits[0].gameObject, pointer, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(hits[0].gameObject, pointer, ExecuteEvents.pointerClickHandler);
            HeadlessHost.Step();
        }

        /// <summary>The player leaves the level from its end popup (the win's Continue, the lose's Exit): the droid bay is loaded and nothing failed.</summary>
        static void LeaveTheLevel(Scene scene, string button)
        {
            LevelPlayTests.Click(button);
            scene.RunUntil(() => SceneManager.GetActiveScene().name == "2_DroidBay", "the level was not left");
            HeadlessHost.Step(5);
            Assert.Empty(HeadlessHost.Exceptions);
        }

        [Fact]
        public void Jakku2_TheUpperAndLowerPeckersEnterInTurn_AndTheFalconsButtonsOnceLoadedTurnOnItsLightsThenWin()
        {
            Scene scene = Scene.Play("Jakku", Jakku2);
            scene.PlayUntilStable();
            Camera camera = Object.FindObjectOfType<BaseLayout>().foregroundCamera;
            Animator up = Actor("UpPeckers").GetComponent<Animator>(), down = Actor("Peckers").GetComponent<Animator>();
            Animator rey = Actor("FalconRey").GetComponent<Animator>(), bb8 = Actor("NiimaBB8").GetComponent<Animator>();
            Transform falcon = Actor("MilleniumFalcon").transform;

            // The Falcon's first button tapped before Rey has loaded it: nothing is turned on.
            Tap(camera, falcon.Find("FirstButton"));
            Assert.False(LevelPlayTests.Played(rey, "LightsOn"));

            // The upper peckers enter after a pause, the lower ones only once the upper ones have ended.
            scene.RunUntil(() => LevelPlayTests.Played(up, "Enter"), "the upper peckers did not enter");
            Assert.False(LevelPlayTests.Played(down, "Enter"));
            scene.RunUntil(() => LevelPlayTests.Played(down, "Enter"), "the lower peckers did not enter");

            // Rey has loaded the first button, BB-8 acting on it: tapped, Rey turns the lights on. The second button is
            // loaded once she has: tapped before, nothing; after, she wins.
            Assert.True(LevelPlayTests.Played(bb8, "Action"));
            Tap(camera, falcon.Find("FirstButton"));
            Assert.True(LevelPlayTests.Played(rey, "LightsOn"));
            Tap(camera, falcon.Find("SecondButton"));
            Assert.False(LevelPlayTests.Played(rey, "Win"));
            HeadlessHost.Advance(2.1f);
            Tap(camera, falcon.Find("SecondButton"));
            Assert.True(LevelPlayTests.Played(rey, "Win"));

            // The player quits the game in the level, the peckers' controller stopping their sound as it goes.
            try
            {
                Application.Quit();
                HeadlessHost.Step();
                HeadlessHost.Shutdown();
                Assert.Empty(HeadlessHost.Exceptions);
            }
            finally
            {
                MetaJobTests.ForgetStatics();
            }
        }

        [Fact]
        public void Takodana1_HanFinnAndIthanoWalkInTurn_AndBB8DodgesEachToItsSide()
        {
            Scene scene = Scene.Play("Takodana", Takodana1);
            scene.PlayUntilStable();
            Animator han = Actor("Han").GetComponent<Animator>(), finn = Actor("Finn").GetComponent<Animator>();
            Animator ithano = Actor("Ithano").GetComponent<Animator>(), bb8 = Actor("BB8").GetComponentInChildren<Animator>();

            // Han walks first; BB-8, on his right, dodges right; Finn follows, then Ithano, whose left BB-8 is on.
            scene.RunUntil(() => LevelPlayTests.Played(han, "Walk"), "Han did not walk");
            Assert.False(LevelPlayTests.Played(finn, "Walk"));
            scene.RunUntil(() => LevelPlayTests.Played(bb8, "DodgeRight"), "BB-8 did not dodge Han");
            scene.RunUntil(() => LevelPlayTests.Played(finn, "Walk"), "Finn did not follow Han");
            scene.RunUntil(() => LevelPlayTests.Played(ithano, "Walk"), "Ithano did not follow Finn");
            scene.RunUntil(() => LevelPlayTests.Played(bb8, "DodgeLeft"), "BB-8 did not dodge Ithano");

            // The player plays the biggest moves up to the goal's score, and leaves the level won.
            while (!scene.Windows.Contains("WinPopup") && scene.Moves.RemainingMoves > 0)
            {
                scene.PlayTheBiggestMove();
                scene.RunUntil(() => scene.Windows.Contains("WinPopup") || (scene.Logic.CanPlayerMove && scene.Logic.IsBoardStable && !scene.Logic.IsBoardActive()), "the board did not come to rest");
            }
            scene.RunUntil(() => scene.Windows.Contains("WinPopup"), "the level was not won");
            LeaveTheLevel(scene, "Continue");
        }

        [Fact]
        public void BoardExtenderLevel_TheSteelPeckerPecksInTheBoard_AndTheScrapBreaksWhenTheBoardExtends()
        {
            Scene scene = Scene.Play("Jakku", BoardExtenderLevel);
            scene.PlayUntilStable();
            IdleSteelPeckerController pecker = Actor("SteelPecker").GetComponent<IdleSteelPeckerController>();
            scene.RunUntil(() => pecker.peckParticle.isPlaying, "the steel pecker did not peck");
            Assert.False(pecker.breakScrapParticle.isPlaying);

            // Greens played until the hidden rows open: the pecker expands, the scrap breaks and the pecker goes, its renderer hidden.
            ExpandableBoardPiece[] hidden = scene.Manager.ActiveBoard.GetComponentsInChildren<ExpandableBoardPiece>();
            while (!hidden.All(p => p.isAwaken) && scene.Moves.RemainingMoves > 1)
            {
                scene.PlayTowards(t => t.tileColor == 2);
                scene.PlayUntilStable();
            }
            Assert.True(hidden.All(p => p.isAwaken), "the board did not extend");
            Assert.True(LevelPlayTests.Played(pecker.myAnimator, pecker.onExpand));
            Assert.True(LevelPlayTests.Played(pecker.scrapAnimator, "Break"));
            Assert.True(pecker.breakScrapParticle.isPlaying);
            scene.RunUntil(() => !pecker.renderers[0].enabled, "the steel pecker did not go");

            // The moves run out; the player gives up and leaves the level lost.
            while (scene.Moves.RemainingMoves > 0)
            {
                scene.PlayAMove();
                scene.RunUntil(() => WindowManager.Instance.CurrentPopup != null || (scene.Logic.CanPlayerMove && scene.Logic.IsBoardStable && !scene.Logic.IsBoardActive()), "the board did not come to rest");
            }
            LevelPlayTests.Click("Quit");
            LeaveTheLevel(scene, "Exit");
        }

        [Fact]
        public void AWinWithMovesLeft_TheFreeFallsCelebrationShowsBB8AndItsFire_ThenGoes()
        {
            Scene scene = Scene.Play("Jakku", Jakku4, ObnoNex.blackBoard.BlackBoard.DifficultEnum.Expert);
            scene.PlayUntilStable();

            // A red on (3,3) dragged down completes the goal with moves left: the free fall's celebration comes.
            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.RunUntil(() => Object.FindObjectOfType<WinCelebrationController>() != null, "no celebration");
            WinCelebrationController celebration = Object.FindObjectOfType<WinCelebrationController>();
            Assert.Contains("FreeFallPopup", scene.Windows);
            Assert.Equal((int)ObnoNex.blackBoard.BlackBoard.DifficultEnum.Expert, celebration.myAnimator.GetInteger(celebration.difficultyParameter));
            Assert.False(celebration.bb8Renderer.enabled);
            scene.RunUntil(() => celebration.fireParticle.isPlaying, "the celebration's fire did not start");
            Assert.True(celebration.bb8Renderer.enabled);
            scene.RunUntil(() => !celebration.fireParticle.isPlaying, "the celebration's fire did not stop");
            scene.RunUntil(() => celebration == null, "the celebration did not go");

            scene.RunUntil(() => scene.Windows.Contains("WinPopup"), "the level was not won");
            LeaveTheLevel(scene, "Continue");
        }

        [Fact]
        public void ATapReceiverTapped_TapsOnce_AndNotAtAllWhenHeldPastItsMaxDownTime()
        {
            TestHost.Fresh();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            Camera camera = new GameObject("Camera").AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 0f, -10f);
            camera.gameObject.AddComponent<PhysicsRaycaster>();
            GameObject button = new GameObject("Button");
            button.AddComponent<BoxCollider>();
            TapReceiver receiver = button.AddComponent<TapReceiver>();
            receiver.appliedCamera = camera;
            int taps = 0;
            receiver.OnTap.AddListener(() => taps++);

            Tap(camera, button.transform);
            Assert.Equal(1, taps);

            // Timed, with no time allowed down: the tap is refused.
            receiver.typeOfValidation = TapReceiver.TypeOfBehavoir.TIME;
            receiver.maxDownTime = 0f;
            Tap(camera, button.transform);
            Assert.Equal(1, taps);
        }
    }
}
