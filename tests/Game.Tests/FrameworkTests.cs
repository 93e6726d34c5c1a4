using ObnoNex.SceneManagement;
using UnityEngine;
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
            var sceneObject = new GameObject("SceneObject");

            UnityEngine.SceneManagement.SceneManager.LoadScene("2_DroidBay");
            HeadlessHost.Step();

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
            Object.DontDestroyOnLoad(holder);
            var scenes = holder.AddComponent<ObnoNex.SceneManagement.SceneManager>();
            scenes.InitComponent();
            Assert.Equal(ObnoNex.SceneManagement.SceneManager.Scene.Main, scenes.ActiveScene);

            UnityEngine.SceneManagement.SceneManager.LoadScene("3_Game");
            HeadlessHost.Step();
            Assert.True(scenes.IsGameLoaded);

            UnityEngine.SceneManagement.SceneManager.LoadScene("2_DroidBay");
            UnityEngine.SceneManagement.SceneManager.LoadScene("Jakku", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            HeadlessHost.Step();
            Assert.True(scenes.IsDroidBayLoaded);
            Assert.True(scenes.IsMapLoaded);
        }
    }
}
