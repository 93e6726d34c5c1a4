using System.Collections.Generic;
using System.Reflection;
using ElmeNex.Core.Utils;
using ElmeNex.Engine.Particles;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;
using ObnoNex.Game.WorldRepresentation.Layout;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Characters, background actors and layouts as the level's layout holds them in scene 3_Game:
    /// actor loaders with their actor prefabs (kept under an inactive object), the layout's
    /// controllers wired to them, and the frames played one by one.
    /// </summary>
    public class CharacterTests
    {
        /// <summary>Sets a serialized field the way the layout's prefab would.</summary>
        static void SetField(object target, string name, object value)
        {
            FieldInfo field = null;
            for (System.Type t = target.GetType(); field == null && t != null; t = t.BaseType)
                field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            field.SetValue(target, value);
        }

        static void RaiseStatic(System.Type type, string eventName)
        {
            var handler = (System.Delegate)type.GetField(eventName, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            if (handler != null) handler.DynamicInvoke();
        }

        /// <summary>An actor prefab: the controller T on a root with an Animator child, under the inactive holder.</summary>
        static GameObject ActorPrefab<T>(GameObject holder, string name) where T : AbstractIdleActorController
        {
            var prefab = new GameObject(name);
            prefab.transform.SetParent(holder.transform);
            var model = new GameObject("Model");
            model.transform.SetParent(prefab.transform);
            model.AddComponent<Animator>();
            prefab.AddComponent<T>();
            return prefab;
        }

        static ActorLoader Loader(string name, GameObject prefab, params string[] configuration)
        {
            var go = new GameObject(name);
            ActorLoader loader = go.AddComponent<ActorLoader>();
            loader.actorPrefab = prefab;
            loader.actorConfiguration = new List<string>(configuration);
            return loader;
        }

        static GameObject Holder()
        {
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            return holder;
        }

        [Fact]
        public void ActorsArriveThroughTheirLoadersAndTheLevelCutsceneStartsOnceAllAreThere()
        {
            TestHost.Fresh();
            GameObject prefabs = Holder();
            ActorLoader worm1 = Loader("Worm1", ActorPrefab<IdleWormController>(prefabs, "Worm"));
            ActorLoader worm2 = Loader("Worm2", ActorPrefab<IdleWormController>(prefabs, "Worm"));
            ActorLoader bb8 = Loader("BB8", ActorPrefab<BB8SparkyActorController>(prefabs, "BB8"));
            ActorLoader poe = Loader("Poe", ActorPrefab<BB8SparkyActorController>(prefabs, "Poe"));
            var loaded = new List<ActorLoader>();
            System.Action<GameObject, ActorLoader> onLoaded = (actor, loader) => loaded.Add(loader);
            ActorLoader.OnLoadedActorStatic += onLoaded;

            var cutsceneGO = new GameObject("JakkuLevel0");
            cutsceneGO.SetActive(false);
            JakkuLevel0FSM cutscene = cutsceneGO.AddComponent<JakkuLevel0FSM>();
            SetField(cutscene, "worm1Loader", worm1);
            SetField(cutscene, "worm2Loader", worm2);
            SetField(cutscene, "bb8ActorLoader", bb8);
            SetField(cutscene, "poeActorLoader", poe);
            SetField(cutscene, "dawnAnimator", new GameObject("Dawn").AddComponent<Animator>());
            cutsceneGO.SetActive(true);

            HeadlessHost.Step();
            ActorLoader.OnLoadedActorStatic -= onLoaded;

            Assert.Equal(new[] { worm1, worm2, bb8, poe }, loaded.ToArray());
            Assert.True(worm1.Loaded && worm2.Loaded && bb8.Loaded && poe.Loaded);
            AbstractIdleActorController bb8Actor = bb8.GetComponentInChildren<AbstractIdleActorController>();
            Assert.Equal("BB8(Clone)", bb8Actor.name);
            Assert.Same(bb8Actor.GetComponentInChildren<Animator>(), bb8Actor.myAnimator);
            // The first state of the cutscene: Poe and BB-8 come in, the worms are hidden.
            Assert.Same(cutscene.poeBB8State, cutscene.fsm.GetCurrentState());
            Assert.True(bb8Actor.myAnimator.IsTriggerSet("Enter"));
            Assert.True(poe.GetComponentInChildren<AbstractIdleActorController>().myAnimator.IsTriggerSet("Enter"));
            Assert.False(worm1.GetComponentInChildren<AbstractIdleActorController>(true).gameObject.activeSelf);

            cutscene.HandleOnEndBoard();
            Assert.Same(cutscene.bb8WormScaresState, cutscene.fsm.GetCurrentState());
            Assert.True(bb8Actor.myAnimator.IsTriggerSet("Exit"));
        }

        [Fact]
        public void ALoadedActorTakesItsLoadersConfigurationAndCheersAtTheWin()
        {
            TestHost.Fresh();
            GameObject prefabs = Holder();
            GameObject shipPrefab = ActorPrefab<ShipIdleFlyingActorController>(prefabs, "Ship");
            var engine = new GameObject("Engine");
            engine.transform.SetParent(shipPrefab.transform);
            shipPrefab.GetComponent<ShipIdleFlyingActorController>().engineObjects = new List<GameObject> { engine };
            ActorLoader still = Loader("StillShip", shipPrefab, "Still");
            ActorLoader plain = Loader("Ship", shipPrefab);

            // The loaders place their actors on the first frame; the actors start on the next.
            HeadlessHost.Step(2);
            var stillShip = still.GetComponentInChildren<ShipIdleFlyingActorController>();
            var plainShip = plain.GetComponentInChildren<ShipIdleFlyingActorController>();
            Assert.True(stillShip.myAnimator.GetBool("Still"));
            Assert.False(stillShip.engineObjects[0].activeSelf);
            Assert.False(plainShip.myAnimator.GetBool("Still"));
            Assert.True(plainShip.engineObjects[0].activeSelf);

            RaiseStatic(typeof(Match3Logic), "OnWinGame");
            Assert.True(stillShip.myAnimator.IsTriggerSet("Win"));

            // A destroyed actor no longer reacts.
            Object.Destroy(plainShip.gameObject);
            HeadlessHost.Step(2);
            RaiseStatic(typeof(Match3Logic), "OnWinGame");
            Assert.Empty(HeadlessHost.Exceptions);
        }

        [Fact]
        public void TheRunnerEasesTheTerrainToTheStateSpeedAndRefusesAChangeWhileEasing()
        {
            TestHost.Fresh();
            GameObject prefabs = Holder();
            ActorLoader bb8 = Loader("BB8", ActorPrefab<BB8SparkyActorController>(prefabs, "BB8"));
            var terrainGO = new GameObject("Terrain");
            TerrainMoverController terrain = terrainGO.AddComponent<TerrainMoverController>();
            terrain.layersRenderers = new Renderer[0];
            terrain.offsetSpeeds = new float[0];
            terrain.movingGroups = new List<TerrainMoverController.MovingGroup>();
            terrain.environmentSpeed = 0f;

            var runnerGO = new GameObject("Runner");
            runnerGO.SetActive(false);
            SpeedChangerRunnerLevelsController runner = runnerGO.AddComponent<SpeedChangerRunnerLevelsController>();
            runner.terrainMover = terrain;
            runner.actorLoader = bb8;
            runner.movementStates = new[]
            {
                new SpeedChangerRunnerLevelsController.MovementState { name = "Still", environmentSpeed = 0f, changeTime = 1f, actorTrigger = "Stop" },
                new SpeedChangerRunnerLevelsController.MovementState { name = "Walking", environmentSpeed = 2f, changeTime = 1f, actorTrigger = "Walk" },
            };
            runnerGO.SetActive(true);
            HeadlessHost.Step();

            Assert.True(runner.ChangeMovementState("Walking"));
            Assert.True(bb8.GetComponentInChildren<AbstractIdleActorController>().myAnimator.IsTriggerSet("Walk"));
            HeadlessHost.Step(3);
            Assert.True(terrain.environmentSpeed > 0f && terrain.environmentSpeed < 2f);
            Assert.False(runner.ChangeMovementState("Still"));
            Assert.False(runner.ChangeMovementState("Running"));

            HeadlessHost.Advance(1.2f);
            Assert.Equal(2f, terrain.environmentSpeed);
            Assert.True(runner.ChangeMovementState("Still"));
        }

        [Fact]
        public void TheNightWatcherThrowsItsSandAsABurstFromOneCachedInstance()
        {
            TestHost.Fresh();
            GameObject prefabs = Holder();
            var sand = new GameObject("Sand");
            sand.transform.SetParent(prefabs.transform);
            sand.AddComponent<ParticleSystem>();
            sand.AddComponent<ParticleBurstQuantity>().burstQuantity = 12;

            var watcherGO = new GameObject("NightWatcher");
            watcherGO.transform.position = new Vector3(3f, 1f, 0f);
            NightWatcherController watcher = watcherGO.AddComponent<NightWatcherController>();
            watcher.particle = sand;
            watcher.localPosition = new Vector3(0f, -1f, 0f);

            watcher.LaunchParticleSand();
            ParticleSystemManager manager = Singleton<ParticleSystemManager>.Instance;
            ParticleSystem played = manager.GetComponentInChildren<ParticleSystem>();
            Assert.Equal(new Vector3(3f, 0f, 0f), played.transform.position);
            Assert.Equal(12, played.particleCount);

            watcherGO.transform.position = new Vector3(-2f, 1f, 0f);
            watcher.LaunchParticleSand();
            Assert.Single(manager.GetComponentsInChildren<ParticleSystem>());
            Assert.Equal(new Vector3(-2f, 0f, 0f), played.transform.position);
            Assert.Equal(12, played.particleCount);
        }
    }
}
