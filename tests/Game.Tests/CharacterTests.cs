/*
 * Builds a hand-made game scene and plays characters, layout actors and tutorials frame by frame
 * through a headless host, checking what they do by animator triggers, particles, camera positions
 * and saved data. GameScene assembles cameras, input, the example level's board, SWGame with its
 * flow, a counter-panel UI and a layout with one character point. Characters are added under that
 * point before Start loads the level. Moves are simulated as touch drags and then played until the
 * board rests. Static events are cleared when a scene is built, and tests subscribe their own
 * recorders to the static events they check. Other tests play shipped levels through
 * LevelPlayTests.Scene, or boot the main scene and read the save file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Json.Levels.CharactersSerializer;
using ElmeNex.Core.Utils;
using ElmeNex.Engine.Particles;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours.Conditions;
using ObnoNex.Game.WorldRepresentation.Characters.Conditions;
using ObnoNex.Game.WorldRepresentation.Layout;
using ObnoNex.UI;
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
            // Walks from the runtime type up through its base types, because GetField with
            // NonPublic on a derived type does not return private fields declared on a base class.
            // The loop stops at the first type declaring the name. If no type declares it, field
            // stays null and the next line throws NullReferenceException.
            FieldInfo field = null;
            for (System.Type t = target.GetType(); field == null && t != null; t = t.BaseType)
                field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            field.SetValue(target, value);
        }

        /// <summary>
        /// Invokes the delegate stored in a static field-like event, so every current subscriber
        /// runs as if the owning type had raised it. A null field means nobody subscribed, and
        /// nothing runs. The args must match the delegate's parameters. Callers pass new object[] {
        /// null } for one-parameter events: that array becomes args itself, so one null argument is
        /// passed.
        /// </summary>
        static void RaiseStatic(Type type, string eventName, params object[] args)
        {
            // A field-like event keeps its delegate in a field of the same name. That is why
            // GetField by the event's name finds it, and GetValue(null) reads it because the field
            // is static.
            var handler = (Delegate)type.GetField(eventName, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
            if (handler != null) handler.DynamicInvoke(args);
        }

        /// <summary>The game's events are static: a test starts with none of the last test's listeners.</summary>
        static void ClearStaticEvents()
        {
            // Every static delegate field of the game's assembly, whether an event or a plain
            // delegate field, is set to null. Listeners that earlier tests or destroyed objects
            // left behind then cannot run in the next test.
            foreach (Type type in typeof(Match3Manager).Assembly.GetTypes())
            {
                // Static fields of an open generic type cannot be read or written through
                // reflection, so those types are skipped.
                if (type.IsGenericTypeDefinition) continue;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    // Const fields cannot be written and readonly fields are left as they are.
                    // Only writable static fields of a delegate type are reset.
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsLiteral && !field.IsInitOnly)
                        field.SetValue(null, null);
                }
            }
        }

        /// <summary>
        /// What scene 3_Game holds around the board: the game camera and the input hub, SWGame with the level's
        /// flow (its LevelDirector gives the characters their turns), the game UI's counter panel factory, the
        /// layout with its camera and a character position, and Match3Manager with its parts loading the level of
        /// src/Resources. The game UI's own start (windows, goals, power-ups) is not played: the counter panels are
        /// made once it reports being initialised. The layouts' actors and camera positions are played in the
        /// shipped layouts, in their levels.
        /// </summary>
        sealed class GameScene
        {
            /// <summary>
            /// Manager is assigned only in Start, so Logic and Grid below are usable only after
            /// Start. Before it they dereference null.
            /// </summary>
            public Match3Manager Manager;
            public SWGame Game;
            public GameFlowLogic Flow;
            public GameUiController UI;
            public BaseLayout Layout;
            public Board Board;
            public Camera GameCamera;
            public GameObject Prefabs;

            /// <summary>
            /// Read through the manager on each access, so they always reflect the manager's
            /// current logic and board data.
            /// </summary>
            public Match3Logic Logic { get { return Manager.logic; } }
            public BoardData Grid { get { return Manager.boardData; } }

            /// <summary>
            /// The order matters. The host is reset first, then Unity's random is seeded with a
            /// fixed value so each run draws the same sequence, then stale static listeners are
            /// cleared before any component of this scene subscribes. Only after that is anything
            /// created.
            /// </summary>
            public static GameScene Build()
            {
                TestHost.Fresh();
                UnityEngine.Random.InitState(5);
                ClearStaticEvents();
                GameScene scene = new GameScene();
                // The holder is inactive, so prefabs parented under it, such as the tile and the
                // counter panel, stay templates whose scripts do not start.
                scene.Prefabs = Holder();

                scene.GameCamera = MakeCamera("GameCamera", new Vector3(3f, -4f, -10f));
                // Tagging it MainCamera makes it the camera Unity returns as Camera.main.
                scene.GameCamera.gameObject.tag = "MainCamera";
                GameObject input = new GameObject("BradeVan");
                input.AddComponent<ScreenRaycaster>();
                input.AddComponent<BradeVan>();

                // The level's board, its tiles drawn by sprites.
                GameObject level = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Level/Level_example"));
                // The true argument includes inactive children in the search, so the board is
                // found even if its object starts disabled.
                scene.Board = level.GetComponentInChildren<Board>(true);
                // The tile prefab is copied under the inactive holder and renamed so it carries no
                // "(Clone)" suffix. A child with a SpriteRenderer is added, and the copy becomes
                // the board renderer's only tile prefab.
                GameObject tile = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("SWTile_Normal"), scene.Prefabs.transform);
                tile.name = "SWTile_Normal";
                new GameObject("Sprite", typeof(SpriteRenderer)).transform.SetParent(tile.transform);
                scene.Board.GetComponentInChildren<Match3BoardRenderer>(true).tilesPrefabs = new[] { tile };

                // SWGame is added while its object is inactive, so its Awake and OnEnable wait
                // until the object is activated below. By then Logic, the middle-ground camera and
                // worldRepresentation are already assigned.
                GameObject gameGO = new GameObject("SWGame");
                gameGO.SetActive(false);
                scene.Game = gameGO.AddComponent<SWGame>();
                GameObject flowGO = new GameObject("GameFlowLogic");
                flowGO.transform.SetParent(gameGO.transform);
                scene.Flow = flowGO.AddComponent<GameFlowLogic>();
                scene.Game.Logic = scene.Flow;
                scene.Game.worldMiddleGroundCamera = MakeCamera("MiddleGroundCamera", new Vector3(0f, 0f, -10f));
                scene.Game.worldRepresentation = new GameObject("WorldRepresentation").transform;
                gameGO.SetActive(true);
                // The UI is built here but handed to SWGame only once the level has loaded, in
                // Start's OnLevelLoaded handler.
                scene.UI = CounterPanelFactory(scene.Prefabs);

                GameObject layoutGO = new GameObject("Layout");
                // Same pattern as SWGame: the layout's fields are filled while it is inactive, and
                // it starts only when activated.
                layoutGO.SetActive(false);
                scene.Layout = layoutGO.AddComponent<BaseLayout>();
                scene.Layout.foregroundCamera = MakeCamera("ForegroundCamera", Vector3.zero);
                scene.Layout.foregroundCamera.transform.SetParent(layoutGO.transform);
                // A single character point at (-3, 2, 0). AddCharacter parents every character to
                // index 0, and the UI has one matching anchor.
                scene.Layout.characterTransforms = new[] { Point(layoutGO, "Character 0", new Vector3(-3f, 2f, 0f)) };
                // Empty arrays rather than null, so the layout can iterate them without finding
                // any custom setting or extra camera.
                scene.Layout.customLevelSettings = new BaseLayout.CustomLevelSetting[0];
                scene.Layout.otherCameras = new Camera[0];
                layoutGO.SetActive(true);
                return scene;
            }

            /// <summary>The board's objects start, the layout is placed and the UI reports being initialised.</summary>
            public void Start()
            {
                // All of the manager's parts are added while the object is inactive, so their
                // Awake calls run together on activation, after gameCamera and fxPool are set.
                // Characters must already be added with AddCharacter before this runs, so the
                // level loads with them.
                GameObject managerGO = new GameObject("Match3Manager");
                managerGO.SetActive(false);
                managerGO.AddComponent<Match3TurnDirector>();
                managerGO.AddComponent<BoardAnimations>();
                managerGO.AddComponent<SWTileSwitchInput>();
                managerGO.AddComponent<MatchesController>();
                // The hint delay is set to 30 seconds.
                managerGO.AddComponent<HintsController>().timeToShowHint = 30f;
                managerGO.AddComponent<BoardShuffleController>();
                managerGO.AddComponent<TriggerTilesSpawner>();
                managerGO.AddComponent<ScoreSystem>();
                managerGO.AddComponent<ResizeCamera>();
                managerGO.AddComponent<BasicLevelLoader>();
                managerGO.AddComponent<Match3Logic>();
                Manager = managerGO.AddComponent<Match3Manager>();
                Manager.gameCamera = GameCamera;
                Manager.fxPool = new GameObject("FxPool").transform;
                // Once the level is loaded the layout is placed and the UI is there and reports being initialised.
                Match3Logic.OnLevelLoaded += () =>
                {
                    Layout.Initialize();
                    Game.UI = UI;
                    RaiseStatic(typeof(GameUiController), "OnSWUiInitialized");
                };
                managerGO.SetActive(true);
                // Start returns only once the loaded board has come to rest, or the wait fails the
                // test.
                PlayUntilStable();
            }

            public void PlayUntilStable(int maxFrames = 3000)
            {
                // Steps frames until four things hold at once: the player can move, the board is
                // stable and inactive, and the characters are not directing. It gives up after
                // maxFrames, 3000 by default.
                bool done = HeadlessHost.RunUntil(() => Logic.CanPlayerMove && Logic.IsBoardStable && !Logic.IsBoardActive() && !Game.Characters.IsDirecting, maxFrames);
                // Exceptions are checked before the timeout, so a test that threw reports the
                // exception rather than a board that never came to rest.
                Assert.Empty(HeadlessHost.Exceptions);
                Assert.True(done, "the board did not come to rest");
            }

            /// <summary>The player makes a move the board offers: a finger drags the tile one place over.</summary>
            public PossibleMatch FindMove()
            {
                List<PossibleMatch> moves = new List<PossibleMatch>();
                // The matches controller fills the list with the moves the board offers. An empty
                // list fails the test here, and the first move is the one returned.
                Manager.matchesController.FindPossibleMatches(ref moves, true);
                Assert.NotEmpty(moves);
                return moves[0];
            }

            public void Move(PossibleMatch move = null)
            {
                // With no move given, the first move FindMove returns is played.
                move = move ?? FindMove();
                AbstractTile tile = move.toMoveTile;
                DirectionToMoveTile direction = move.directionToMove;
                // The move's direction becomes a unit world offset, one tile over. Any direction
                // other than Right, Left or Up falls through to down.
                Vector3 offset = direction == DirectionToMoveTile.Right ? Vector3.right : direction == DirectionToMoveTile.Left ? Vector3.left
                    : direction == DirectionToMoveTile.Up ? Vector3.up : Vector3.down;
                // Both ends of the drag are projected through the game camera. For a tile at (2,
                // 3, 0) moved Right, the drag runs from the tile's screen point to the screen
                // point of (3, 3, 0).
                Vector3 from = GameCamera.WorldToScreenPoint(tile.transform.position);
                Vector3 to = GameCamera.WorldToScreenPoint(tile.transform.position + offset);
                Touch(from, TouchPhase.Began);
                // A Moved touch 30% of the way precedes the one at the full distance, so the drag
                // passes through an intermediate position. Each touch gets its own frame in Touch.
                Touch(Vector3.Lerp(from, to, 0.3f), TouchPhase.Moved);
                Touch(to, TouchPhase.Moved);
                Touch(to, TouchPhase.Ended);
                // After the Ended frame, touches are simulated once more with none passed and one
                // more frame is stepped. The board is then played until it rests.
                Input.SimulateTouches();
                HeadlessHost.Step();
                PlayUntilStable();
            }

            static void Touch(Vector3 position, TouchPhase phase)
            {
                // One finger, id 0, is reported in the given phase and position, and a single
                // frame is stepped so the game reads it.
                Input.SimulateTouches(new Touch { fingerId = 0, position = position, phase = phase });
                HeadlessHost.Step();
            }

            static Camera MakeCamera(string name, Vector3 position)
            {
                GameObject go = new GameObject(name);
                go.transform.position = position;
                Camera camera = go.AddComponent<Camera>();
                camera.orthographic = true;
                // Orthographic size 6 makes each camera show 12 world units vertically. Screen
                // projections in Move and the landing check depend on these cameras.
                camera.orthographicSize = 6f;
                return camera;
            }

            static Transform Point(GameObject parent, string name, Vector3 position)
            {
                GameObject go = new GameObject(name);
                // The position is set after parenting, so the given vector is the point's world
                // position.
                go.transform.SetParent(parent.transform);
                go.transform.position = position;
                return go.transform;
            }

            /// <summary>The game UI's counter panels: the panel prefab and where panels go.</summary>
            static GameUiController CounterPanelFactory(GameObject prefabs)
            {
                // The panel template is built under the inactive holder. Each image, text and rect
                // the panel uses gets its own child object. Child returns the existing
                // RectTransform for rect fields and adds the Image or Text component otherwise.
                GameObject panelGO = new GameObject("UICounterPanel", typeof(RectTransform));
                panelGO.transform.SetParent(prefabs.transform);
                UICounterPanel panel = panelGO.AddComponent<UICounterPanel>();
                panel.frameBackground = Child<UnityEngine.UI.Image>(panelGO, "Frame");
                panel.characterIcon = Child<UnityEngine.UI.Image>(panelGO, "Character");
                panel.gemIcon = Child<UnityEngine.UI.Image>(panelGO, "Gem");
                panel.bar = Child<UnityEngine.UI.Image>(panelGO, "Bar");
                panel.progressBar = Child<UnityEngine.UI.Image>(panelGO, "Progress");
                panel.score = Child<UnityEngine.UI.Text>(panelGO, "Score");
                panel.bigScore = Child<UnityEngine.UI.Text>(panelGO, "BigScore");
                panel.withBarTextTransform = Child<RectTransform>(panelGO, "WithBarText");
                panel.withTurnCounterTransform = Child<RectTransform>(panelGO, "WithTurnCounter");

                GameObject uiGO = new GameObject("GameUI", typeof(RectTransform));
                // The UI object stays inactive: it is never activated, so GameUiController's own
                // start does not run. Panels are created under the UI's own transform, and its one
                // anchor matches the layout's one character point.
                uiGO.SetActive(false);
                GameUiController ui = uiGO.AddComponent<GameUiController>();
                ui.UICounterPanelPrefab = panelGO;
                ui.UIPanelsFather = uiGO.transform;
                ui.characterUiAnchors = new[] { Child<RectTransform>(uiGO, "Anchor 0") };
                ui.uiCamera = MakeCamera("UICamera", new Vector3(0f, 0f, -10f));
                // gameUiAnimator is assigned through SetField, which reaches non-public fields
                // that the code here cannot assign directly.
                SetField(ui, "gameUiAnimator", uiGO.AddComponent<Animator>());
                return ui;
            }

            static T Child<T>(GameObject parent, string name) where T : Component
            {
                // Every child is created with a RectTransform. For T = RectTransform, GetComponent
                // finds it. For Image or Text, it returns nothing and the component is added.
                GameObject go = new GameObject(name, typeof(RectTransform));
                go.transform.SetParent(parent.transform);
                return go.GetComponent<T>() ?? go.AddComponent<T>();
            }
        }

        /// <summary>
        /// A character as its bundle's prefab holds it: CharacterBehaviour, its death condition and Animator on the
        /// root, its special move with the turn controller and the counter panel's configurator on a child; loaded
        /// for board 0 the way the layout loads characters.
        /// </summary>
        static T AddCharacter<T>(GameScene scene, string name, int turns, DestroyTilesPair life, Action<T> configure = null) where T : AbstractBaseBehaviour
        {
            // The root is inactive while its components are added and configured, so Awake on the
            // condition, the character and the behaviour sees every field already set. Parenting
            // with worldPositionStays false places it at character point 0.
            GameObject root = new GameObject(name);
            root.SetActive(false);
            root.transform.SetParent(scene.Layout.characterTransforms[0], false);
            Animator animator = root.AddComponent<Animator>();
            root.AddComponent<CharacterDestroyTilesCondition>().tilePair = life;
            CharacterBehaviour character = root.AddComponent<CharacterBehaviour>();
            character.myAnimator = animator;
            // The die sound's name is built from the object name. For "Stealer" it becomes
            // "Stealer_Die".
            character.dieVoiceAudioEvent = name + "_Die";

            GameObject behaviourGO = new GameObject("Behaviour");
            behaviourGO.transform.SetParent(root.transform, false);
            T behaviour = behaviourGO.AddComponent<T>();
            // Each character gets a fresh, empty win-condition action asset, which configure
            // callbacks such as AddStealer fill with pairs.
            behaviour.actionsForWinCondition = ScriptableObject.CreateInstance<AssetActionForWinCondition>();
            TurnActionController turn = behaviourGO.AddComponent<TurnActionController>();
            turn.doActionAfterTurns = turns;
            UICounterPanelConfigurator configurator = behaviourGO.AddComponent<UICounterPanelConfigurator>();
            configurator.uiCounterPanelData = new UICounterPanelData { usesText = true, usesUIAnchors = true };
            // Configure runs before activation, so the behaviour's Awake sees what the caller set.
            if (configure != null) configure(behaviour);
            root.SetActive(true);

            character.SetBoard(scene.Board);
            // The character is given the board, then the behaviour is initialised for board 0. The
            // serializer carries the same turn count as the TurnActionController, priority 1, and
            // marks the character as acting alone.
            behaviour.InitComponent(new CharacterTurnSerializer { priority = 1, actsAlone = true, doActionAfterTurns = turns }, 0);
            return behaviour;
        }

        static GameObject Holder()
        {
            // Inactive, so anything parented under it is kept as a template and its scripts do not
            // start.
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            return holder;
        }

        [Fact]
        public void TheNightWatcherThrowsItsSandAsABurstFromOneCachedInstance()
        {
            // A sand template under the inactive holder carries a ParticleSystem and a burst
            // quantity of 12.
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

            // The sand is played at the watcher's position plus localPosition: (3, 1, 0) + (0, -1,
            // 0) = (3, 0, 0).
            watcher.LaunchParticleSand();
            ParticleSystemManager manager = Singleton<ParticleSystemManager>.Instance;
            ParticleSystem played = manager.GetComponentInChildren<ParticleSystem>();
            Assert.Equal(new Vector3(3f, 0f, 0f), played.transform.position);
            Assert.Equal(12, played.particleCount);

            watcherGO.transform.position = new Vector3(-2f, 1f, 0f);
            // After moving the watcher to (-2, 1, 0), a second launch must reuse the instance the
            // particle manager already holds. There is still one system, the same one as before,
            // now at (-2, 0, 0), with a burst of 12 again.
            watcher.LaunchParticleSand();
            Assert.Single(manager.GetComponentsInChildren<ParticleSystem>());
            Assert.Equal(new Vector3(-2f, 0f, 0f), played.transform.position);
            Assert.Equal(12, played.particleCount);
        }

        static StealerBehaviour AddStealer(GameScene scene, int turns, DestroyTilesPair life, string winCondition = "", Type action = null)
        {
            // The target mark is kept as a template under the inactive holder.
            GameObject mark = new GameObject("TargetMark");
            mark.transform.SetParent(scene.Prefabs.transform);
            // Every stealer gets a default pair whose empty win condition maps to StealDefault.
            // When an action type is given, a second pair maps the named win condition to that
            // type, both by full type name.
            return AddCharacter<StealerBehaviour>(scene, "Stealer", turns, life, stealer =>
            {
                stealer.targetTileParticlePrefab = mark;
                stealer.stealSpeed = 40f;
                stealer.actionsForWinCondition.pairs.Add(new PairWinConditionAction { winCondition = "", action = typeof(StealDefault).FullName });
                if (action != null)
                    stealer.actionsForWinCondition.pairs.Add(new PairWinConditionAction { winCondition = winCondition, action = action.FullName });
            });
        }

        /// <summary>A life no match on the board can take.</summary>
        static DestroyTilesPair Endless()
        {
            // Used for characters that must survive every move a test plays.
            return new DestroyTilesPair(TileType.Normal, false, 0, 1000, 0, null);
        }

        /// <summary>What a steal did: the tiles gone from the board between its start and its end, where the copy landed.</summary>
        sealed class Steal
        {
            /// <summary>
            /// Events records the order in which actions start and finish, as "Started" or
            /// "Finished" plus the character object's name.
            /// </summary>
            public readonly List<string> Events = new List<string>();
            public List<AbstractTile> Stolen = new List<AbstractTile>();
            public Vector3 Landing;
            List<AbstractTile> before;

            public Steal(GameScene scene)
            {
                // At each action's start, every tile on the board is snapshotted.
                AbstractBaseBehaviour.OnActionStarted += b =>
                {
                    Events.Add("Started " + b.myCharacterBehaviour.name);
                    before = scene.Grid.GetAllTilesInBoard();
                };
                AbstractBaseBehaviour.OnActionFinished += b =>
                {
                    Events.Add("Finished " + b.myCharacterBehaviour.name);
                    // Tiles destroyed during the action compare equal to null once Unity has
                    // destroyed them. The snapshot entries that are now null are therefore the
                    // tiles the action took off the board.
                    Stolen = before.Where(t => t == null).ToList();
                };
                // Landing keeps the position of the last fake tile whose flight ended.
                AbstractGraphicFakeTile.OnFakeTileEnded += (fake, tile) => Landing = fake.transform.position;
            }
        }

        [Fact]
        public void AnEnemyCountsDownThePlayersMovesThenStealsATileForItsTurn()
        {
            GameScene scene = GameScene.Build();
            // A stealer that acts every 2 moves and cannot die.
            StealerBehaviour stealer = AddStealer(scene, 2, Endless());
            Steal steal = new Steal(scene);
            scene.Start();

            UICounterPanel panel = stealer.uiCounterPanel;
            Assert.NotNull(panel);
            // The counter shows moves made against the turn count, starting at "0/2".
            Assert.Equal("0/2", panel.score.text);
            Assert.True(stealer.IsIdle());

            scene.Move();
            // After one move nothing has acted yet, and the counter reads "1/2".
            Assert.Empty(steal.Events);
            Assert.Equal("1/2", panel.score.text);

            scene.Move();
            // The copy of the tile flies to the character; the action is over when it lands.
            Assert.True(HeadlessHost.RunUntil(() => stealer.IsIdle(), 300));
            scene.PlayUntilStable();
            Assert.Equal(new[] { "Started Stealer", "Finished Stealer" }, steal.Events);
            // Exactly one tile disappeared between the action's start and finish.
            Assert.Single(steal.Stolen);
            Assert.True(stealer.IsIdle());
            // The copy flew to the character, seen from the board's camera.
            Vector3 screen = scene.Game.worldMiddleGroundCamera.WorldToScreenPoint(stealer.myCharacterBehaviour.transform.position);
            Vector3 expected = scene.GameCamera.ScreenToWorldPoint(screen);
            Assert.True(Vector2.Distance(expected, steal.Landing) < 0.01f);
            // The board filled the hole, and the count starts again.
            Assert.DoesNotContain(scene.Grid.GetAllPieces(), p => p.Tile == null);
            Assert.Equal("0/2", panel.score.text);

            scene.Move();
            scene.Move();
            // Two more moves trigger the next turn, which adds a second Started and Finished pair.
            Assert.True(HeadlessHost.RunUntil(() => steal.Events.Count == 4, 300));
        }

        [Fact]
        public void ACharacterDiesWhenItsTilesAreDestroyed_AndTakesNoMoreTurnsWhileTheOtherActs()
        {
            GameScene scene = GameScene.Build();
            // A life that, per the comment below, is three tiles of one colour. The colour is set
            // only after FindMove, from the chosen move.
            DestroyTilesPair life = new DestroyTilesPair(TileType.Normal, true, 0, 3, 0, null);
            StealerBehaviour doomed = AddStealer(scene, 2, life);
            // The renamed object lets the recorded names tell the doomed character apart from the
            // other stealer.
            doomed.myCharacterBehaviour.name = "Doomed";
            StealerBehaviour other = AddStealer(scene, 2, Endless());
            var dead = new List<string>();
            bool dieTrigger = false;
            // When a character dies, its name is recorded, along with whether its animator's Die
            // trigger is set at that moment.
            CharacterBehaviour.OnDead += c =>
            {
                dead.Add(c.name);
                dieTrigger = c.myAnimator.IsTriggerSet("Die");
            };
            Steal steal = new Steal(scene);
            scene.Start();

            // Its life is three tiles of the colour the player's move lines up.
            PossibleMatch move = scene.FindMove();
            life.tileColor = move.toMoveTile.tileColor;
            scene.Move(move);

            // The first move clears the doomed character's three tiles. It dies, its state machine
            // is in its dead state, and its life is at zero or below. The other stealer is still
            // idle, with one move counted.
            Assert.Equal(new[] { "Doomed" }, dead);
            Assert.True(dieTrigger);
            Assert.Same(doomed.deadState, doomed.fsm.GetCurrentState());
            Assert.True(doomed.myCharacterBehaviour.destroyTilesCondition.CurrentLife <= 0);
            Assert.True(other.IsIdle());

            // The second move is the other stealer's second, so it steals once, giving 2 events.
            // Two more moves give 4.
            scene.Move();
            Assert.True(HeadlessHost.RunUntil(() => steal.Events.Count == 2 && other.IsIdle(), 300));
            scene.PlayUntilStable();
            scene.Move();
            scene.Move();
            Assert.True(HeadlessHost.RunUntil(() => steal.Events.Count == 4 && other.IsIdle(), 300));
            scene.PlayUntilStable();
            // Only "Stealer" ever acts: the dead character takes no turn.
            Assert.Equal(new[] { "Started Stealer", "Finished Stealer", "Started Stealer", "Finished Stealer" }, steal.Events);
            Assert.Equal(new[] { "Doomed" }, dead);
        }

        [Fact]
        public void ACharacterCanNoLongerDieOnceTheGameIsLost()
        {
            GameScene scene = GameScene.Build();
            DestroyTilesPair life = new DestroyTilesPair(TileType.Normal, true, 0, 3, 0, null);
            StealerBehaviour stealer = AddStealer(scene, 5, life);
            var dead = new List<string>();
            CharacterBehaviour.OnDead += c => dead.Add(c.name);
            scene.Start();

            // The lose event is raised before the move, with the turn count at 5, so the move
            // cannot trigger a steal.
            RaiseStatic(typeof(Match3Logic), "OnLoseGame");
            PossibleMatch move = scene.FindMove();
            life.tileColor = move.toMoveTile.tileColor;
            scene.Move(move);

            // The move still fills the life, with current at least number, yet nobody dies and the
            // stealer stays idle.
            Assert.True(life.current >= life.number);
            Assert.Empty(dead);
            Assert.True(stealer.IsIdle());
        }

        [Fact]
        public void AnEnemyTakesItsTargetsFromTheLevelsGoal()
        {
            GameScene scene = GameScene.Build();
            // The goal destroys tiles of colour 2. It is added as a WinDestroyTiles child of the
            // board's win conditions and appended to their list. Its tiles do not fly to the UI.
            const int goalColor = 2;
            GameObject goalGO = new GameObject("WinDestroyTiles");
            MultipleWinConditions goals = scene.Board.GetComponentInChildren<MultipleWinConditions>(true);
            goalGO.transform.SetParent(goals.transform);
            WinDestroyTiles goal = goalGO.AddComponent<WinDestroyTiles>();
            goal.destroyTiles = new[] { new DestroyTilesPair(TileType.Normal, true, goalColor, 500, 0, null) };
            goal.tilesWillFlyToUI = new[] { false };
            goals.winConditionsList.Add(goal);
            // With a turn count of 1, the stealer acts after every move. Its pair maps
            // "WinDestroyTiles" to StealWinDestroyTiles.
            StealerBehaviour stealer = AddStealer(scene, 1, Endless(), "WinDestroyTiles", typeof(StealWinDestroyTiles));
            Steal steal = new Steal(scene);
            scene.Start();

            for (int turn = 1; turn <= 3; turn++)
            {
                scene.Move();
                // Each turn adds a Started and Finished pair, so turn 3 waits for 6 events. Each
                // steal must take exactly one tile, and it must be of the goal's colour.
                Assert.True(HeadlessHost.RunUntil(() => steal.Events.Count == 2 * turn && stealer.IsIdle(), 300));
                scene.PlayUntilStable();
                Assert.Single(steal.Stolen);
                Assert.Equal(goalColor, steal.Stolen[0].tileColor);
            }
        }

        /// <summary>The game started as the start does it (scene 1_Main with MainFSM), until DordaTo is ready.</summary>
        static void Boot(string persistentDataPath)
        {
            HeadlessHost.SetPaths(null, persistentDataPath);
            // isReady is set back to false through its non-public setter. The wait below then
            // depends on this boot and not on a ready flag left by an earlier test.
            typeof(ObnoNex.AppManager.DordaTo).GetProperty("isReady").GetSetMethod(true).Invoke(null, new object[] { false });
            HeadlessHost.OpenScene("1_Main");
            new GameObject("MainFSM").AddComponent<MainFSM>();
            // The main scene and MainFSM get up to 3000 frames to bring DordaTo to ready.
            Assert.True(HeadlessHost.RunUntil(() => ObnoNex.AppManager.DordaTo.isReady, 3000));
        }

        /// <summary>A tutorial item as a scene holds it: the item, its launcher on a child.</summary>
        static WaitTimeTutorialItem AddTutorial(string name)
        {
            GameObject itemGO = new GameObject(name);
            // Inactive while waitTime (0.5 s) and the launcher child are set, so both start
            // together on activation.
            itemGO.SetActive(false);
            WaitTimeTutorialItem item = itemGO.AddComponent<WaitTimeTutorialItem>();
            item.waitTime = 0.5f;
            GameObject launcherGO = new GameObject("Launcher");
            launcherGO.transform.SetParent(itemGO.transform);
            launcherGO.AddComponent<OnStartSceneTutorialLauncher>();
            itemGO.SetActive(true);
            return item;
        }

        [Fact]
        public void ATutorialItemIsLaunchedPlayedAndRememberedAsDone()
        {
            // Fresh returns the directory used as the persistent data path, so the save written
            // below lands there.
            string dir = TestHost.Fresh();
            Boot(dir);
            Assert.Empty(HeadlessHost.Exceptions);
            TutorialsManager tutorials = ObnoNex.AppManager.DordaTo.Instance.tutorialsManager;
            var played = new List<string>();
            TutorialsManager.OnPlayTutorialItem += item => played.Add("Play " + item.ItemId);
            TutorialsManager.OnStopTutorialItem += item => played.Add("Stop " + item.ItemId);

            // The name carries a "(Clone)" suffix, and ItemId comes out without it.
            WaitTimeTutorialItem tutorial = AddTutorial("FirstSteps(Clone)");
            Assert.Equal("FirstSteps", tutorial.ItemId);
            Assert.True(tutorials.HasRegisters());
            // Three frames let the launcher start the item. It is then playing and already counted
            // as executed while it plays.
            HeadlessHost.Step(3);
            Assert.Equal(new[] { "Play FirstSteps" }, played);
            Assert.True(tutorials.IsPlayingTutorial());
            Assert.True(tutorials.HasBeenExecutedTutorialItem("FirstSteps"));

            // 0.6 s passes the item's 0.5 s wait, so it stops. The item's object is destroyed,
            // which makes the reference compare equal to null.
            HeadlessHost.Advance(0.6f);
            Assert.Equal(new[] { "Play FirstSteps", "Stop FirstSteps" }, played);
            Assert.False(tutorials.IsPlayingTutorial());
            Assert.True(tutorial == null);

            // The flag goes with the game's next save.
            ObnoNex.AppManager.DordaTo.Instance.SaveGame();
            // The save is read as JSON from the persistent path plus the save key and ".json". The
            // tutorials entry must list exactly the one executed item.
            string saved = System.IO.File.ReadAllText(ObnoNex.AppManager.DordaTo.JSON_PERSISTENT_FULL_PATH + SaveGame.SWMemoryCard.SAVEGAME_KEY + ".json");
            var slot = (Dictionary<string, object>)JsonFx.Json.JsonReader.Deserialize(saved);
            var done = (Dictionary<string, object>)slot["tutorials"];
            Assert.Equal(new[] { "FirstSteps" }, ((IEnumerable<object>)done["executedTutorialItems"]).Cast<string>());

            // A done item is not played again.
            played.Clear();
            // A second item with the same id is launched but never played, because its id is
            // already recorded as executed.
            AddTutorial("FirstSteps");
            HeadlessHost.Step(3);
            Assert.Empty(played);
            Assert.False(tutorials.IsPlayingTutorial());
            Assert.Empty(HeadlessHost.Exceptions);
        }

        /// <summary>The actor of the loader of that name in the level's layout.</summary>
        static T Actor<T>(BaseLayout layout, string loader) where T : AbstractIdleActorController
        {
            // Single fails if no loader, or more than one, has the name. The actor is then
            // searched under that loader, inactive objects included.
            return layout.GetComponentsInChildren<ActorLoader>().Single(l => l.name == loader).GetComponentInChildren<T>(true);
        }

        static List<ActorLoader> ListenToLoaders()
        {
            var loaded = new List<ActorLoader>();
            // Must be subscribed before the level's actors load. Tests therefore call it right
            // after Scene.Play, before Arrived plays the board to rest.
            ActorLoader.OnLoadedActorStatic += (actor, loader) => loaded.Add(loader);
            return loaded;
        }

        /// <summary>When the player can move, every loader of the level's layout has placed its actor.</summary>
        static BaseLayout Arrived(LevelPlayTests.Scene scene, List<ActorLoader> loaded)
        {
            scene.PlayUntilStable();
            BaseLayout layout = UnityEngine.Object.FindObjectOfType<BaseLayout>();
            ActorLoader[] loaders = layout.GetComponentsInChildren<ActorLoader>();
            // The recorded loaders must match the layout's loaders exactly once each. A loader
            // that reported twice, or not at all, makes the lists differ.
            Assert.Equal(loaders.OrderBy(l => l.name), loaded.OrderBy(l => l.name));
            // Each loader reports Loaded and has an idle actor under it. A failing loader is named
            // in the message.
            Assert.All(loaders, l => Assert.True(l.Loaded && l.GetComponentInChildren<AbstractIdleActorController>() != null, l.name));
            return layout;
        }

        /// <summary>Every actor but those left out plays its win trigger at the win.</summary>
        static void CheeredAtTheWin(LevelPlayTests.Scene scene, BaseLayout layout, params AbstractIdleActorController[] leftOut)
        {
            // The actors passed as leftOut are removed from the check. The wait fails with the
            // names of the actors whose animators never played their win trigger.
            AbstractIdleActorController[] actors = layout.GetComponentsInChildren<AbstractIdleActorController>().Except(leftOut).ToArray();
            scene.RunUntil(() => actors.All(a => LevelPlayTests.Played(a.myAnimator, a.onWinTrigger)), "not every actor cheered: "
                + string.Join(" ", actors.Where(a => !LevelPlayTests.Played(a.myAnimator, a.onWinTrigger)).Select(a => a.name)));
        }

        [Fact]
        public void Jakku8_TheLayoutsActorsArriveAndAct_ItsCameraMovesToTheSecondBoard_AndTheActorsCheerAtTheWin()
        {
            LevelPlayTests.Scene scene = LevelPlayTests.Scene.Play("Jakku", 8);
            List<ActorLoader> loaded = ListenToLoaders();
            int cameraMoves = 0;
            LayoutCamera.OnCameraEndedMoving += () => cameraMoves++;
            BaseLayout layout = Arrived(scene, loaded);
            LayoutCamera camera = layout.foregroundCamera.GetComponent<LayoutCamera>();
            // Before any move, the layout camera sits at its first position.
            Assert.Equal(camera.positions[0].position, camera.transform.position);
            var worms = new[] { Actor<IdleWormController>(layout, "Worm1"), Actor<IdleWormController>(layout, "Worm2") };
            var bb8 = Actor<BB8SparkyActorController>(layout, "BB8");
            var teedo = Actor<TeedoCoreController>(layout, "Teedo");
            var runner = Actor<ActorRunnerController>(layout, "Runner");
            var heroic = Actor<TeedoHeroicController>(layout, "TeedoHeroic");

            // Idling while the player thinks: the worms come up after 3 s and go down 5 s later, BB-8's idle
            // sparks, Teedo is out of his mound; with the level's 10 moves the runner has a hard time and looks
            // worried, bouncing along.
            HeadlessHost.Advance(1.1f);
            // Advancing 1.1 s starts the idle sparks and takes Teedo out of his mound. Advancing 8
            // s more reaches 9.1 s, past the worms rising at 3 s and sinking 5 s later at 8 s.
            Assert.True(bb8.sparkParticle.isPlaying);
            Assert.False(teedo.mound.activeSelf);
            HeadlessHost.Advance(8f);
            Assert.All(worms, w => Assert.True(LevelPlayTests.Played(w.myAnimator, "Up") && LevelPlayTests.Played(w.myAnimator, "Down")));
            Assert.Same(runner.hardTimeState, runner.fsm.GetCurrentState());
            Assert.True(LevelPlayTests.Played(runner.myAnimator, "Worried") && LevelPlayTests.Played(runner.myAnimator, "Bounce"));

            // Board 1 cleared by the player's move: the camera glides to board 2's position. Teedo took a step
            // toward the end of his path on the move; Poe is glad at half the goal.
            float teedoX = heroic.transform.position.x;
            // The drag clears board 1, so the active board's levelPosition becomes 1 and the
            // camera moves once, to its second position.
            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.PlayUntilStable();
            Assert.Equal(1, scene.Manager.ActiveBoard.levelPosition);
            Assert.Equal(1, cameraMoves);
            Assert.Equal(camera.positions[1].position, camera.transform.position);
            scene.RunUntil(() => !heroic.teedoAnimator.GetBool("Walk"), "Teedo did not stop walking");
            // Teedo's walk covers speed times the walk clip's length, compared to one decimal
            // place. A speed of 2 and a 1.5 s clip would add 3 to his x.
            Assert.Equal(teedoX + heroic.speed * heroic.walkAnimation.length, heroic.transform.position.x, 1);
            Assert.True(LevelPlayTests.Played(Actor<WinPercentageActorController>(layout, "Poe").myAnimator, "Happy"));

            // The win: the goal completed alerts Rey and Teedo, every actor cheers, the nets are shown.
            var rescue = Actor<TeedoRescueHeroicController>(layout, "TeedoRescueHeroic");
            // The second drag wins the level. The counter still reading 1 shows the camera does
            // not move at the win.
            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.RunUntil(() => scene.Windows.Contains("WinPopup"), "the level was not won");
            Assert.True(LevelPlayTests.Played(Actor<AtAtReyController>(layout, "AtAtRey").myAnimator, "Alert"));
            Assert.True(LevelPlayTests.Played(rescue.myAnimator, "OnGoalCompleted"));
            CheeredAtTheWin(scene, layout);
            Assert.Same(runner.winState, runner.fsm.GetCurrentState());
            var launcher = Actor<TeedoLaunchNetActorController>(layout, "TeedoLaunchNet");
            scene.RunUntil(() => teedo.net.activeSelf && launcher.netObject.activeSelf, "the nets were not shown");
            Assert.Equal(1, cameraMoves);
        }

        [Fact]
        public void Jakku2_TheNiimaActorsArriveAndAct_AndTheShipFliesTheGameBackToTheDroidBayAtACustomExit()
        {
            LevelPlayTests.Scene scene = LevelPlayTests.Scene.Play("Jakku", 2);
            List<ActorLoader> loaded = ListenToLoaders();
            BaseLayout layout = Arrived(scene, loaded);
            var bb8 = Actor<JakkuNiimaBB8Controller>(layout, "NiimaBB8");
            var falcon = Actor<MilleniumFalconNiimaActorController>(layout, "MilleniumFalcon");
            var peckers = Actor<IdlePeckersController>(layout, "Peckers");
            // The falcon's material and a lookup of the peckers' child particle systems by name
            // are kept for the checks below.
            Material glow = falcon.glowLooper._renderer.material;
            Func<string, ParticleSystem> particle = name => peckers.transform.Find(name).GetComponent<ParticleSystem>();

            // The peckers peck sand and sparks; the ship's glow pulses at its regular power; BB-8 rolls to the back
            // after ten seconds, along its direction for the length of its clip, and comes to the front ten later.
            HeadlessHost.Advance(0.6f);
            Assert.True(particle("Sand").isPlaying && particle("Spark").isPlaying);
            Assert.False(particle("Feathers").isPlaying);
            float alpha = glow.GetColor("_Color").a;
            Vector3 front = bb8.transform.position;
            // At 10.1 s the glow's alpha has changed but stays within the regular maximum plus
            // 0.05, and BB-8 has played GoBack.
            HeadlessHost.Advance(9.5f);
            Assert.NotEqual(alpha, glow.GetColor("_Color").a);
            Assert.True(glow.GetColor("_Color").a <= falcon.glowLooper.maxRegularValue + 0.05f);
            Assert.True(LevelPlayTests.Played(bb8.myAnimator, "GoBack"));
            HeadlessHost.Advance(1.1f);
            Vector3 back = bb8.transform.position;
            // After its clip, BB-8 is more than 0.5 further back in z, with x unchanged. Ten
            // seconds later it goes to the front and ends at its first z, to three decimals.
            Assert.True(back.z - front.z > 0.5f && back.x == front.x);
            HeadlessHost.Advance(10f);
            Assert.True(LevelPlayTests.Played(bb8.myAnimator, "GoFront"));
            HeadlessHost.Advance(1.1f);
            Assert.Equal(front.z, bb8.transform.position.z, 3);

            // No shipped level has irregular cage panels: one destroyed, as the panel raises it, unveils the ship.
            RaiseStatic(typeof(IrregularCagePanel), "OnIrregularCagePanelDestroyed", new object[] { null });
            Assert.True(LevelPlayTests.Played(falcon.myAnimator, "Match") && LevelPlayTests.Played(falcon.tarpAnimator, "Match"));

            // Three reds on the bottom row win: they cheer, the peckers' feathers fly, BB-8 stays where it is.
            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.RunUntil(() => scene.Windows.Contains("WinPopup"), "the level was not won");
            CheeredAtTheWin(scene, layout);
            Assert.True(particle("Feathers").isPlaying);
            // Twelve seconds after the win, BB-8 is still within 0.01 of its front position.
            HeadlessHost.Advance(12f);
            Assert.True(Vector3.Distance(front, bb8.transform.position) < 0.01f);

            // The game has a custom exit (as an FTUE tweak sets it after a win): Continue makes the ship fly away at
            // full power, and the end of its flight takes the game to the droid bay.
            scene.Game.SetCustomExit();
            WindowManager.Instance.CurrentPopup.GameObject.transform.Find("Normal/Continue").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            HeadlessHost.Step(2);
            Assert.True(LevelPlayTests.Played(falcon.myAnimator, "Fly") && LevelPlayTests.Played(falcon.tarpAnimator, "FlyAway"));
            Assert.False(LevelPlayTests.Scene.Board.cameFromGame);
            HeadlessHost.Advance(1f);
            // A second into the flight, the glow's alpha exceeds the regular maximum. The end of
            // the flight then sets cameFromGame.
            Assert.True(glow.GetColor("_Color").a > falcon.glowLooper.maxRegularValue);
            scene.RunUntil(() => LevelPlayTests.Scene.Board.cameFromGame, "the ship did not take the game to the droid bay");
        }

        [Fact]
        public void Takodana1_TheShipsFlyAsTheirLoadersSay_TheBarCharacterReactsToConnectionTilesAtMostEveryTwoSeconds_AndAllCheerAtTheWin()
        {
            LevelPlayTests.Scene scene = LevelPlayTests.Scene.Play("Takodana", 1);
            List<ActorLoader> loaded = ListenToLoaders();
            BaseLayout layout = Arrived(scene, loaded);
            var ship = Actor<ShipIdleFlyingActorController>(layout, "Ship");
            var still = Actor<ShipIdleFlyingActorController>(layout, "StillShip");
            var bar = Actor<TakodanaBarCharacterController>(layout, "TakodanaBarCharacter");

            // The same ship prefab, configured by each loader: one on a short flight, one still with its engine off.
            Assert.True(ship.myAnimator.GetBool("ShortFlight") && ship.engineObjects[0].activeSelf);
            Assert.False(ship.myAnimator.GetBool("Still"));
            Assert.True(still.myAnimator.GetBool("Still") && !still.engineObjects[0].activeSelf);
            Assert.False(still.myAnimator.GetBool("ShortFlight"));

            // No shipped level has connection tiles: one created, then destroyed, as the tile raises them.
            HeadlessHost.Advance(2.1f);
            RaiseStatic(typeof(ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.SWConnectionTile), "OnCreated", new object[] { null });
            RaiseStatic(typeof(ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.SWConnectionTile), "OnDestroyed", new object[] { null });
            Assert.True(LevelPlayTests.Played(bar.myAnimator, "OnCreate"));
            Assert.False(LevelPlayTests.Played(bar.myAnimator, "OnDestroy"));
            HeadlessHost.Advance(2.1f);
            RaiseStatic(typeof(ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.SWConnectionTile), "OnDestroyed", new object[] { null });
            Assert.True(LevelPlayTests.Played(bar.myAnimator, "OnDestroy"));

            // The player plays the board's biggest moves up to the score of the goal.
            scene.PlayUntilStable();
            // Moves are played until the win popup opens or no moves remain. Each iteration waits
            // until the win or until the board rests before choosing the next move.
            while (!scene.Windows.Contains("WinPopup") && scene.Moves.RemainingMoves > 0)
            {
                scene.PlayTheBiggestMove();
                scene.RunUntil(() => scene.Windows.Contains("WinPopup") || (scene.Logic.CanPlayerMove && scene.Logic.IsBoardStable && !scene.Logic.IsBoardActive()), "the board did not come to rest");
            }
            Assert.Contains("WinGame", scene.Events);
            CheeredAtTheWin(scene, layout);
        }

        /// <summary>A copy of a part of the shipped layout, for the layout's code that is not in it.</summary>
        static GameObject FromLayout(string path)
        {
            // The shipped layout prefab is loaded and the child at the path is copied, unparented.
            // A path that does not exist makes Find return null and this line throw.
            return (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Layout_Jakku_01").transform.Find(path).gameObject);
        }

        [Fact]
        public void TheLevelCutsceneStartsOnceTheLayoutsWormsBB8AndPoeHaveArrived()
        {
            LevelPlayTests.Scene scene = LevelPlayTests.Scene.Play("Jakku", 1);
            scene.PlayUntilStable();
            // The four loaders are copies taken from the shipped layout and are handed to the
            // cutscene through its private fields while it is inactive.
            ActorLoader worm1 = FromLayout("Actors/Worm1").GetComponent<ActorLoader>(), worm2 = FromLayout("Actors/Worm2").GetComponent<ActorLoader>();
            ActorLoader bb8 = FromLayout("Actors/BB8").GetComponent<ActorLoader>(), poe = FromLayout("Actors/Poe").GetComponent<ActorLoader>();
            var cutsceneGO = new GameObject("JakkuLevel0");
            cutsceneGO.SetActive(false);
            JakkuLevel0FSM cutscene = cutsceneGO.AddComponent<JakkuLevel0FSM>();
            SetField(cutscene, "worm1Loader", worm1);
            SetField(cutscene, "worm2Loader", worm2);
            SetField(cutscene, "bb8ActorLoader", bb8);
            SetField(cutscene, "poeActorLoader", poe);
            SetField(cutscene, "dawnAnimator", new GameObject("Dawn").AddComponent<Animator>());
            cutsceneGO.SetActive(true);

            // One frame after activation, every loader has loaded its actor and the cutscene is in
            // its first state.
            HeadlessHost.Step();
            Assert.True(worm1.Loaded && worm2.Loaded && bb8.Loaded && poe.Loaded);
            // The first state of the cutscene: Poe and BB-8 come in, the worms are hidden.
            Assert.Same(cutscene.poeBB8State, cutscene.fsm.GetCurrentState());
            AbstractIdleActorController bb8Actor = bb8.GetComponentInChildren<AbstractIdleActorController>();
            Assert.True(bb8Actor.myAnimator.IsTriggerSet("Enter"));
            Assert.True(poe.GetComponentInChildren<AbstractIdleActorController>().myAnimator.IsTriggerSet("Enter"));
            Assert.False(worm1.GetComponentInChildren<AbstractIdleActorController>(true).gameObject.activeSelf);

            // The end of the board moves the cutscene to its next state, where BB-8's Exit trigger
            // is set.
            cutscene.HandleOnEndBoard();
            Assert.Same(cutscene.bb8WormScaresState, cutscene.fsm.GetCurrentState());
            Assert.True(bb8Actor.myAnimator.IsTriggerSet("Exit"));
            Assert.Empty(HeadlessHost.Exceptions);
        }

        [Fact]
        public void TheRunnerEasesTheLayoutsTerrainToTheStateSpeedAndRefusesAChangeWhileEasing()
        {
            LevelPlayTests.Scene scene = LevelPlayTests.Scene.Play("Jakku", 1);
            scene.PlayUntilStable();
            // The terrain comes from the shipped layout. The runner's two states ask for speed 0
            // and speed 2, each eased over 1 s.
            GameObject terrainGO = FromLayout("Actors/Terrain");
            TerrainMoverController terrain = terrainGO.GetComponent<TerrainMoverController>();
            var runnerGO = new GameObject("Runner");
            runnerGO.SetActive(false);
            SpeedChangerRunnerLevelsController runner = runnerGO.AddComponent<SpeedChangerRunnerLevelsController>();
            runner.terrainMover = terrain;
            runner.actorLoader = terrainGO.GetComponentInChildren<ActorLoader>();
            runner.movementStates = new[]
            {
                new SpeedChangerRunnerLevelsController.MovementState { name = "Still", environmentSpeed = 0f, changeTime = 1f, actorTrigger = "Stop" },
                new SpeedChangerRunnerLevelsController.MovementState { name = "Walking", environmentSpeed = 2f, changeTime = 1f, actorTrigger = "Walk" },
            };
            runnerGO.SetActive(true);
            HeadlessHost.Step();

            // Before any change, the terrain runs at its own speed of 1.
            Assert.Equal(1f, terrain.environmentSpeed);
            Assert.True(runner.ChangeMovementState("Walking"));
            Assert.True(runner.actorLoader.GetComponentInChildren<AbstractIdleActorController>().myAnimator.IsTriggerSet("Walk"));
            // Three frames into the 1 s ease, the speed lies strictly between 1 and 2. While
            // easing, a change to a known state is refused, and so is a change to a name no state
            // has.
            HeadlessHost.Step(3);
            Assert.True(terrain.environmentSpeed > 1f && terrain.environmentSpeed < 2f);
            Assert.False(runner.ChangeMovementState("Still"));
            Assert.False(runner.ChangeMovementState("Running"));

            // 1.2 s is past the change time, so the speed has reached 2 and a new change is
            // accepted again.
            HeadlessHost.Advance(1.2f);
            Assert.Equal(2f, terrain.environmentSpeed);
            Assert.True(runner.ChangeMovementState("Still"));
            Assert.Empty(HeadlessHost.Exceptions);
        }

        [Fact]
        public void ALoadedActorsRenderersRiseOverTheBoardWhileAPowerUpIsAimedAsTheirRulesSay()
        {
            LevelPlayTests.Scene scene = LevelPlayTests.Scene.Play("Jakku", 1);
            scene.PlayUntilStable();
            Transform bb8 = Actor<BB8SparkyActorController>(UnityEngine.Object.FindObjectOfType<BaseLayout>(), "BB8").transform;
            GameObject model = bb8.Find("Model").gameObject, shadow = bb8.Find("Shadow").gameObject, spark = bb8.Find("Spark").gameObject;
            // Power-up 0's button comes from the UI. Before it is pressed, BB-8's model is on
            // layer 0.
            UnityEngine.UI.Button laser = scene.UI.GetPowerUpGameObject(0).GetComponent<UnityEngine.UI.Button>();
            Assert.Equal(0, model.layer);

            // Aiming the power-up moves the model to the Foreground layer and the spark to
            // FirstPlane, while the shadow stays on layer 0. Pressing again puts every renderer
            // back on layer 0.
            laser.onClick.Invoke();
            Assert.Equal("Foreground", LayerMask.LayerToName(model.layer));
            Assert.Equal(0, shadow.layer);
            Assert.Equal("FirstPlane", LayerMask.LayerToName(spark.layer));

            laser.onClick.Invoke();
            Assert.Equal(0, model.layer);
            Assert.Equal(0, spark.layer);
        }
    }
}
