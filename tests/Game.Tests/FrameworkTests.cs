/*
 * Checks three framework behaviours in the headless host: a persistent singleton outliving a scene
 * load that removes plain scene objects, the game's scene manager following single and additive
 * loads, and the splash screen cycling its images and then loading the next scene. Each test calls
 * TestHost.Fresh and opens its scene before building anything. It then drives frames with Step or
 * Advance and asserts on what is left. Clip builds the splash's animation clips, each ending in a
 * named event.
 */
using ObnoNex.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void PersistentSingletonSurvivesASceneLoadWhileSceneObjectsGo()
        {
            TestHost.Fresh();
            HeadlessHost.OpenScene("1_Main");
            OrientationListener listener = OrientationListener.Instance;
            // Made without DontDestroyOnLoad, so the single-mode load below should remove it while
            // the listener stays.
            var sceneObject = new GameObject("SceneObject");

            UnityEngine.SceneManagement.SceneManager.LoadScene("2_DroidBay");
            // LoadScene finishes on a later frame, so one step is taken before anything is
            // checked.
            HeadlessHost.Step();

            // Unity's overloaded == reports a destroyed object as null, which is why == is used
            // and not Assert.Null.
            Assert.True(sceneObject == null);
            Assert.True(OrientationListener.IsInstanceValid);
            Assert.Same(listener, OrientationListener.Instance);
        }

        [Fact]
        public void SceneManagerFollowsTheActiveAndTheAdditiveScene()
        {
            TestHost.Fresh();
            HeadlessHost.OpenScene("1_Main");
            var holder = new GameObject("SceneManager");
            // Kept across loads so the component can follow every scene change that follows.
            Object.DontDestroyOnLoad(holder);
            var scenes = holder.AddComponent<ObnoNex.SceneManagement.SceneManager>();
            // Called by hand before ActiveScene is read, which must already report Main.
            scenes.InitComponent();
            Assert.Equal(ObnoNex.SceneManagement.SceneManager.Scene.Main, scenes.ActiveScene);

            UnityEngine.SceneManagement.SceneManager.LoadScene("3_Game");
            HeadlessHost.Step();
            Assert.True(scenes.IsGameLoaded);

            UnityEngine.SceneManagement.SceneManager.LoadScene("2_DroidBay");
            // Both loads are queued before the one step: 2_DroidBay replaces the game scene and
            // Jakku joins it additively, so both flags must hold together.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Jakku", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            HeadlessHost.Step();
            Assert.True(scenes.IsDroidBayLoaded);
            Assert.True(scenes.IsMapLoaded);
        }

        [Fact]
        public void SplashShowsEachImageThenLoadsTheNextScene()
        {
            TestHost.Fresh();
            HeadlessHost.OpenScene("0_Splash");
            // What scene 0_Splash holds: the splash with its image and its animator, whose clips end in the
            // animation events the splash listens to.
            var splash = new GameObject("Splash");
            var image = new GameObject("Image").AddComponent<Image>();
            image.transform.SetParent(splash.transform);
            var animator = splash.AddComponent<Animator>();
            var controller = new RuntimeAnimatorController { entryState = "in" };
            controller.animationClips = new[]
            {
                Clip("in", 0.5f, "AnimationInEnded"),
                Clip("out", 0.5f, "AnimationOutEnded"),
            };
            animator.runtimeAnimatorController = controller;
            // Inactive while LaunchSplash is added and its fields are set, so the component starts
            // only once the textures, image and next scene are in place.
            splash.SetActive(false);
            var launch = splash.AddComponent<UI.LaunchSplash>();
            launch.textures = new[] { Resources.Load<Sprite>("first"), Resources.Load<Sprite>("second") };
            launch.splashImage = image;
            launch.nextSceneName = "1_Main";
            splash.SetActive(true);

            // The clips are 0.5 s each; by 2.5 s the splash shows the second image but the scene
            // is still 0_Splash.
            HeadlessHost.Advance(2.5f);
            Assert.Equal("second", image.sprite.name);
            Assert.Equal("0_Splash", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

            // Three more seconds finish the second image; the load to 1_Main destroys the splash,
            // which is not kept across loads.
            HeadlessHost.Advance(3f);
            Assert.Equal("1_Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(splash == null);
        }

        static AnimationClip Clip(string name, float length, string endEvent)
        {
            var clip = new AnimationClip { name = name, length = length };
            // Placed at time = length, so the event fires as the clip ends.
            clip.AddEvent(new AnimationEvent { time = length, functionName = endEvent });
            return clip;
        }
    }
}
