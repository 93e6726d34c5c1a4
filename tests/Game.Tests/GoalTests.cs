/*
 * Plays goal types on a real 5×5 board. Level.Build assembles the level, its goals and the
 * manager, then plays until the board rests. MakeLine forces one line and plays until the board
 * settles or the game is won. Static game events are recorded as strings in Level.Events, and
 * tests assert on counts, progress and the order of these strings. DroidPowerUp and Drag add the
 * camera, input hub, recorded sounds and effect graphics that the power-up tests use, while
 * AddGoal and ByColor build goals and their targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObnoNex.Game.Match3Engine.BoardPieces;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The goals and the score, played as scene 3_Game holds the objects: a Match3Manager with its parts, a level whose
    /// board carries its goals under a MultipleWinConditions and its LoseMoves. The board has no spawners, so what is
    /// destroyed is known: a line is made by giving three tiles in a row a colour no other tile has (6, 7, 8), and the
    /// board's rules destroy it on the next frame.
    /// </summary>
    public class GoalTests
    {
        /// <summary>
        /// Colours 1 to 5 fill the start grid; 6, 7 and 8 appear only in lines the tests make.
        /// </summary>
        const int R = 1, G = 2, B = 3, Y = 4, P = 5;
        const int Six = 6, Seven = 7, Eight = 8;

        /// <summary>
        /// Indexed [row, col]. No row or column holds three equal colours side by side; row 4 has
        /// only two R next to each other. So the board starts with no match, and only forced lines
        /// are destroyed.
        /// </summary>
        static readonly int[,] Quiet =
        {
            { R, G, B, Y, P },
            { G, B, Y, P, R },
            { R, G, B, Y, P },
            { G, B, Y, P, R },
            { Y, R, R, G, B },
        };

        /// <summary>
        /// One built board with its manager. Pieces is indexed [row, col], and row 0 lies at the
        /// top because pieces sit at y = -row.
        /// </summary>
        sealed class Level
        {
            public Match3Manager Manager;
            public Match3BoardPiece[,] Pieces;
            /// <summary>
            /// Filled by the static handlers in firing order, interleaved with the "line" markers
            /// that MakeLine adds.
            /// </summary>
            public readonly List<string> Events = new List<string>();
            /// <summary>
            /// Stays null unless DroidPowerUp is called.
            /// </summary>
            public List<string> Sounds;

            public Match3Logic Logic { get { return Manager.logic; } }
            /// <summary>
            /// Read through the piece on each call, so it returns whatever tile sits there now, or
            /// a destroyed one.
            /// </summary>
            public AbstractTile Tile(int row, int col) { return Pieces[row, col].Tile; }

            /// <summary>The level with the goals addGoals puts under the board's MultipleWinConditions.</summary>
            public static Level Build(Action<MultipleWinConditions> addGoals, int moves = 3, bool scoreBar = false, bool colliders = false)
            {
                TestHost.Fresh();
                // A fixed seed makes any UnityEngine.Random use during building and play repeat
                // from run to run.
                UnityEngine.Random.InitState(7);
                // Static delegate fields on these types outlive a test. Setting every
                // delegate-typed field to null drops handlers that earlier tests added with +=, so
                // each Level records only its own events.
                foreach (Type type in new[] { typeof(Match3Logic), typeof(Match3TurnDirector), typeof(ScoreSystem), typeof(AbstractWinCondition), typeof(SequenceWinCondition), typeof(DestroyEffect) })
                    foreach (var field in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
                        if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                            field.SetValue(null, null);

                Level level = new Level();
                GameObject prefabs = new GameObject("Prefabs");
                // The template's parent stays inactive, so the template itself never runs. Clones
                // made from it start with no parent and are therefore active.
                prefabs.SetActive(false);
                GameObject normal = new GameObject("SWTile_Normal");
                normal.transform.SetParent(prefabs.transform);
                normal.AddComponent<SWNormalTile>().tileType = TileType.Normal;
                if (colliders)
                    normal.AddComponent<BoxCollider>();

                GameObject levelGO = new GameObject("Level_goals");
                levelGO.AddComponent<MultiBoardLevel>();
                GameObject boardGO = new GameObject("Board");
                boardGO.transform.SetParent(levelGO.transform);
                GameObject rendererGO = new GameObject("BoardRenderer");
                rendererGO.transform.SetParent(boardGO.transform);
                Match3BoardRenderer boardRenderer = rendererGO.AddComponent<Match3BoardRenderer>();
                boardRenderer.tilesPrefabs = new[] { normal };
                boardRenderer.maximumNumBoardColors = 5;

                GameObject goals = new GameObject("WinConditions");
                goals.transform.SetParent(boardGO.transform);
                // scoreBar picks the SWMultipleWinCondition subclass, whose targetScore the score
                // test reads.
                MultipleWinConditions multiple = scoreBar ? goals.AddComponent<SWMultipleWinCondition>() : goals.AddComponent<MultipleWinConditions>();
                // Goals are attached here, before the manager object is activated, so they already
                // exist when its components wake.
                addGoals(multiple);
                GameObject lose = new GameObject("LoseMoves");
                lose.transform.SetParent(boardGO.transform);
                LoseMoves loseMoves = lose.AddComponent<LoseMoves>();
                // Start and remaining moves are set together and default to 3.
                loseMoves.StartMoves = moves;
                loseMoves.RemainingMoves = moves;

                level.Pieces = new Match3BoardPiece[5, 5];
                for (int row = 0; row < 5; row++)
                {
                    for (int col = 0; col < 5; col++)
                    {
                        GameObject pieceGO = new GameObject(string.Format("[{0},{1}] Piece", row, col));
                        pieceGO.transform.SetParent(rendererGO.transform);
                        // Column maps to x and row to -y, one unit apart, so the grid spans x 0..4
                        // and y 0..-4.
                        pieceGO.transform.localPosition = new Vector3(col, -row, 0);
                        level.Pieces[row, col] = pieceGO.AddComponent<NormalBoardPiece>();
                        GameObject tileGO = (GameObject)UnityEngine.Object.Instantiate(normal);
                        // Each clone takes the Quiet colour at the same row and column.
                        tileGO.GetComponent<AbstractTile>().tileColor = Quiet[row, col];
                        tileGO.transform.SetParent(pieceGO.transform);
                        tileGO.transform.localPosition = Vector3.zero;
                    }
                }
                // Added only after all 25 pieces and their tiles are in place under the renderer.
                boardGO.AddComponent<Board>();

                GameObject managerGO = new GameObject("Match3Manager");
                // Unity runs Awake only on an active GameObject. Every part is added while this
                // one is inactive, so all of them exist before any of them wakes.
                managerGO.SetActive(false);
                managerGO.AddComponent<Match3TurnDirector>();
                managerGO.AddComponent<BoardAnimations>();
                managerGO.AddComponent<SWTileSwitchInput>();
                managerGO.AddComponent<MatchesController>();
                managerGO.AddComponent<HintsController>();
                managerGO.AddComponent<BoardShuffleController>();
                managerGO.AddComponent<TriggerTilesSpawner>();
                managerGO.AddComponent<ScoreSystem>();
                managerGO.AddComponent<BasicLevelLoader>();
                managerGO.AddComponent<Match3Logic>();
                level.Manager = managerGO.AddComponent<Match3Manager>();
                managerGO.SetActive(true);

                // Subscribed before the first settling, so events from it are recorded too. The
                // "left" entry carries the goal's type name and its remaining count.
                Match3Logic.OnWinGame += () => level.Events.Add("WinGame");
                AbstractWinCondition.OnNewStarReached += stars => level.Events.Add("Stars " + stars);
                AbstractWinCondition.OnUpdateGoalInfo += (goal, left, change, tile) => level.Events.Add(goal.GetType().Name + " left " + left);
                // A level that never settles fails here, inside Build.
                level.PlayUntilStable();
                return level;
            }

            public void PlayUntilStable()
            {
                // Rest means the player may move, the board is stable and no board activity
                // remains. The bound of 3000 makes a board that never settles fail rather than
                // hang.
                bool done = HeadlessHost.RunUntil(() => Logic.CanPlayerMove && Logic.IsBoardStable && !Logic.IsBoardActive(), 3000);
                Assert.True(done, "the board did not become stable");
                // Every exception the host caught is joined into the failure message.
                Assert.True(HeadlessHost.Exceptions.Count == 0, string.Join("\n", HeadlessHost.Exceptions.Select(e => e.ToString())));
            }

            /// <summary>Gives three tiles of a row the colour, then plays until the board is stable again.</summary>
            public void MakeLine(int row, int color)
            {
                // Only columns 0 to 2 change; for row 4 this gives 8,8,8,G,B.
                for (int col = 0; col < 3; col++)
                    Tile(row, col).tileColor = color;
                // A marker, so the recorded events can be read against the lines that caused them.
                Events.Add("line " + color);
                // Waits first for the board to start working on the line. Without this wait, the
                // next one could pass at once on the still-quiet board.
                HeadlessHost.RunUntil(() => Logic.IsBoardActive(), 10);
                // Also stops as soon as WinGame is recorded, whatever state the board is in.
                HeadlessHost.RunUntil(() => Events.Contains("WinGame") || (Logic.IsBoardStable && !Logic.IsBoardActive()), 3000);
                Assert.Empty(HeadlessHost.Exceptions);
            }
        }

        /// <summary>
        /// The droid power-up's action as its prefabs hold it: a PowerUpEffect whose effect is the link-and-destroy
        /// effect (its link, markers and destructor graphics), with the game camera and the input hub it reads.
        /// </summary>
        static PowerUpEffect DroidPowerUp(Level level, out Camera camera)
        {
            GameObject sound = new GameObject("MasterSoundManager");
            sound.AddComponent<MasterSoundManager>();
            // This is the backend's own list, so Level.Sounds fills as events are sent.
            level.Sounds = sound.AddComponent<RecordingSoundBackend>().played;
            camera = new GameObject("GameCamera").AddComponent<Camera>();
            // Centred over the grid: columns 0..4 and rows 0..-4 put the middle at (2, -2), and z
            // = -10 keeps the camera in front of the board.
            camera.transform.position = new Vector3(2f, -2f, -10f);
            level.Manager.gameCamera = camera;
            GameObject hub = new GameObject("Input");
            hub.AddComponent<ScreenRaycaster>();
            hub.AddComponent<BradeVan>();

            GameObject prefabs = new GameObject("EffectPrefabs");
            // An inactive holder, so the effect templates below stay dormant until the action uses
            // them.
            prefabs.SetActive(false);
            GameObject link = new GameObject("Link");
            link.transform.SetParent(prefabs.transform);
            link.AddComponent<SpriteRenderer>().sharedMaterial = new Material((Shader)null);
            GameObject linkEnd = new GameObject("LinkEnd");
            linkEnd.transform.SetParent(link.transform);
            link.AddComponent<LinkAndDestroy_Link>().selectedGraphicPrefab = linkEnd;
            GameObject effectGO = new GameObject("LinkAndDestroy");
            effectGO.transform.SetParent(prefabs.transform);
            GameObject pool = new GameObject("Links");
            pool.transform.SetParent(effectGO.transform);
            LinkAndDestroyEffect effect = effectGO.AddComponent<LinkAndDestroyEffect>();
            effect.linksPool = pool.transform;
            effect.linkGameObject = link;
            effect.selectedGraphicPrefab = new GameObject("Selected");
            effect.selectedGraphicPrefab.transform.SetParent(prefabs.transform);
            effect.destructorGraphicPrefab = new GameObject("Destructor");
            effect.destructorGraphicPrefab.transform.SetParent(prefabs.transform);
            effect.selectScaleAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

            PowerUpEffect action = new GameObject("Droid Action").AddComponent<PowerUpEffect>();
            // The action is given the inactive template, not a live effect.
            action.destroyEffectPrefab = effectGO;
            return action;
        }

        /// <summary>The finger goes down on the first tile, over the others, and up.</summary>
        static void Drag(Camera camera, params AbstractTile[] tiles)
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                // The button stays down while the pointer moves from tile to tile, with two steps
                // at each. For three tiles, six steps pass before the release.
                Input.SimulateMouse(0, true, camera.WorldToScreenPoint(tiles[i].transform.position));
                HeadlessHost.Step(2);
            }
            // Released over the last tile, which ends the drag there.
            Input.SimulateMouse(0, false, camera.WorldToScreenPoint(tiles[tiles.Length - 1].transform.position));
            HeadlessHost.Step(2);
        }

        /// <summary>
        /// The sound backend of the MasterSoundManager for these tests (the game's Fabric backend is not in the build yet):
        /// it keeps the names of the events played.
        /// </summary>
        sealed class RecordingSoundBackend : SoundManagerBase
        {
            /// <summary>
            /// Every event name sent, 2D or 3D, in sending order.
            /// </summary>
            public readonly List<string> played = new List<string>();
            public override void Init() { }
            public override void SendSoundEvent(string eventName, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY, Action OnFinish = null) { played.Add(eventName); }
            public override void SendSoundEvent3D(string eventName, AudioSource audioSource, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY) { played.Add(eventName); }
            public override void SendSoundEvent3D(string eventName, GameObject audioSource, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY) { played.Add(eventName); }
            public override void ChangeMusicState(string stateName, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.SWITCH) { }
            /// <summary>
            /// Reports every event name as existing.
            /// </summary>
            public override bool ExistAudioEvent(string eventName) { return true; }
            public override float GetAudioTime(string audioName) { return 0f; }
            public override void SetMusicMute(bool muted) { }
            public override void SetSFXMute(bool muted) { }
            public override void SetVOMute(bool muted) { }
            public override void SetMasterMute(bool muted) { }
            public override bool IsMusicMute() { return false; }
            public override bool IsSFXMute() { return false; }
            public override bool IsVOMute() { return false; }
            public override bool Enable3DAudio(GameObject listener) { return false; }
            public override void Disable3DAudio(GameObject listener) { }
            public override System.Collections.IEnumerator PreLoadSoundEventLists(params string[] lists) { yield break; }
            public override void CleanUnusedLists() { }
            public override void LoadAsset(string assetName, Action OnLoaded = null) { }
            public override void UnloadAsset(string assetName) { }
            /// <summary>
            /// Nothing is ever loaded: it returns false with currentlyLoaded false.
            /// </summary>
            public override bool IsAssetLoaded(string assetName, out bool currentlyLoaded) { currentlyLoaded = false; return false; }
            public override string[] GetLoadedAssetsNames() { return new string[0]; }
        }

        static T AddGoal<T>(MultipleWinConditions multiple) where T : AbstractWinCondition
        {
            // Each goal gets its own child under the MultipleWinConditions and is added to its
            // winConditionsList.
            GameObject go = new GameObject(typeof(T).Name);
            go.transform.SetParent(multiple.transform);
            T goal = go.AddComponent<T>();
            multiple.winConditionsList.Add(goal);
            return goal;
        }

        /// <summary>
        /// A target of number normal tiles of one colour. The true flag makes the colour count; the
        /// by-type test passes false with colour 0 and counts any colour.
        /// </summary>
        static DestroyTilesPair ByColor(int color, int number)
        {
            return new DestroyTilesPair(TileType.Normal, true, color, number, 0, null);
        }

        [Fact]
        public void CollectGoals_CountOnlyTheirTiles_AndTheBoardIsWonWhenAllAreReached()
        {
            WinCollectTiles six = null, seven = null;
            Level level = Level.Build(multiple =>
            {
                six = AddGoal<WinCollectTiles>(multiple);
                six.destroyTiles = new[] { ByColor(Six, 3) };
                seven = AddGoal<WinCollectTiles>(multiple);
                seven.destroyTiles = new[] { ByColor(Seven, 3) };
            });

            // A line of another colour counts for neither goal.
            level.MakeLine(4, Eight);
            // The line of 8 counts for neither goal: both stay at 0.
            Assert.Equal(0, six.destroyTiles[0].current);
            Assert.Equal(0, seven.destroyTiles[0].current);

            level.MakeLine(1, Six);
            Assert.Equal(3, six.destroyTiles[0].current);
            Assert.True(six.Check());
            Assert.Equal(0, seven.destroyTiles[0].current);
            Assert.False(seven.Check());
            // Seven still needs 3 - 0 = 3.
            Assert.Equal(3, seven.GetObjectivesLeft());
            // Six reports zero left, yet one goal alone does not win the board.
            Assert.Contains("WinCollectTiles left 0", level.Events);
            Assert.DoesNotContain("WinGame", level.Events);

            level.MakeLine(2, Seven);
            Assert.Equal(3, seven.destroyTiles[0].current);
            Assert.Contains("WinGame", level.Events);
            // Both goals are reached, so overall progress is full.
            Assert.Equal(1f, level.Manager.WinConditions.CalculateObjectiveProgress());
        }

        [Fact]
        public void CollectGoal_ByTileType_IgnoresTheColour()
        {
            WinCollectTiles normals = null;
            Level level = Level.Build(multiple =>
            {
                normals = AddGoal<WinCollectTiles>(multiple);
                // With false, colour 0 is ignored and any five normal tiles count.
                normals.destroyTiles = new[] { new DestroyTilesPair(TileType.Normal, false, 0, 5, 0, null) };
            });

            level.MakeLine(4, Six);
            Assert.Equal(3, normals.destroyTiles[0].current);
            Assert.Equal(2, normals.GetObjectivesLeft());
            // 3 of 5 destroyed: 3 / 5 = 0.6.
            Assert.Equal(0.6f, normals.CalculateObjectiveProgress(), 3);

            level.MakeLine(2, Seven);
            // Three more tiles make 6 ≥ 5, which wins.
            Assert.Contains("WinGame", level.Events);
        }

        [Fact]
        public void ScoreGoal_IsReachedAtItsScore_AndTheTiersGiveTheStars()
        {
            SWWinScore score = null;
            Level level = Level.Build(multiple =>
            {
                // Tiers at 100, 120 and 500; the goal's own target equals the first tier.
                multiple.tier1 = 100;
                multiple.tier2 = 120;
                multiple.tier3 = 500;
                score = AddGoal<SWWinScore>(multiple);
                score.targetScore1Stars = 100;
            }, moves: 1, scoreBar: true);
            // The score bar's target is the highest tier, 500.
            Assert.Equal(500, ((SWMultipleWinCondition)level.Manager.WinConditions).targetScore);

            // Three tiles of 20 points.
            level.MakeLine(4, Six);
            Assert.Equal(60, level.Manager.scoreSystem.Score);
            Assert.Equal(60, score.bestScore);
            Assert.False(score.Check());
            // 100 - 60 = 40 still to score.
            Assert.Equal(40, score.GetObjectivesLeft());
            Assert.DoesNotContain(level.Events, e => e.StartsWith("Stars"));
            Assert.DoesNotContain("WinGame", level.Events);

            // 120 points reach the goal and the first two tiers, one tile after the other.
            level.MakeLine(2, Seven);
            // 60 + 3 × 20 = 120. The running score passes 80, 100 and 120, so stars come at 100
            // and 120, never at 500.
            Assert.Equal(120, score.bestScore);
            Assert.True(score.Check());
            Assert.Contains("SWWinScore left 0", level.Events);
            Assert.Equal(new[] { "Stars 1", "Stars 2" }, level.Events.Where(e => e.StartsWith("Stars")));
            Assert.Contains("WinGame", level.Events);
        }

        [Fact]
        public void SequenceGoal_TakesItsMatchesInOrder()
        {
            SequenceWinCondition sequence = null;
            Level level = Level.Build(multiple =>
            {
                sequence = AddGoal<SequenceWinCondition>(multiple);
                // 7 must be matched before 6.
                sequence.targetMatches = new List<TargetMatch> { new TargetMatch(3, Seven), new TargetMatch(3, Six) };
            });
            List<string> steps = new List<string>();
            SequenceWinCondition.OnTargetMatchFinished += target => steps.Add("finished " + target.color);
            SequenceWinCondition.OnNewTargetMatch += target => steps.Add("new " + target.color);
            SequenceWinCondition.OnAllTargetsFinished += () => steps.Add("all");

            // The second match of the sequence made first does not count.
            level.MakeLine(4, Six);
            // A line of 6 does nothing while 7 is the current target.
            Assert.Empty(steps);
            Assert.Equal(Seven, sequence.GetCurrentTargetMatch().color);

            level.MakeLine(1, Seven);
            Assert.Equal(new[] { "finished 7", "new 6" }, steps);
            Assert.Equal(Six, sequence.GetCurrentTargetMatch().color);
            // Finishing the first of two targets does not win.
            Assert.DoesNotContain("WinGame", level.Events);

            level.MakeLine(2, Six);
            // The second target ends the sequence and the game.
            Assert.Equal(new[] { "finished 7", "new 6", "finished 6", "all" }, steps);
            Assert.Contains("WinGame", level.Events);
        }

        [Fact]
        public void DroidPowerUp_LinksThreeTilesAndDestroysThem_AndIsSpent()
        {
            Level level = Level.Build(multiple => AddGoal<WinCollectTiles>(multiple).destroyTiles = new[] { ByColor(Six, 3) }, colliders: true);
            Camera camera;
            PowerUpEffect action = DroidPowerUp(level, out camera);
            List<string> steps = new List<string>();
            PowerUpEffect.OnPUPUsed += used => steps.Add("used " + used.name);
            action.OnManualPartEnded += () => steps.Add("manual part ended");
            action.OnActionComplete += () => steps.Add("complete");
            // A chain of neighbours: (2,0) to (2,1) across, then (2,1) up to (1,1). (2,2) sits
            // beside the chain but is not dragged.
            AbstractTile[] linked = { level.Tile(2, 0), level.Tile(2, 1), level.Tile(1, 1) };
            AbstractTile untouched = level.Tile(2, 2);
            int score = level.Manager.scoreSystem.Score;

            action.Activate();
            // Activating the power-up turns tile switching off until the action ends.
            Assert.False(level.Manager.tileSwitchInput.IsInputEnabled());
            Drag(camera, linked);
            Assert.True(HeadlessHost.RunUntil(() => steps.Contains("complete"), 600));
            // Lets the board refill and settle after the destruction.
            level.PlayUntilStable();

            // The manual part ends before the power-up counts as used, and the action completes
            // last.
            Assert.Equal(new[] { "manual part ended", "used Droid Action", "complete" }, steps);
            Assert.False(action.wasDestroyEffectCanceled);
            Assert.All(linked, tile => Assert.True(tile == null));
            Assert.False(untouched == null);
            // Three normal tiles at 20 points each.
            Assert.Equal(score + 3 * 20, level.Manager.scoreSystem.Score);
            Assert.True(level.Manager.tileSwitchInput.IsInputEnabled());
            // A link sound for each of the two links.
            Assert.Equal(2, level.Sounds.Count(e => e == "Board_Powerup_Effect_BB8LighterTile"));
        }

        [Fact]
        public void DroidPowerUp_LinkTooShort_IsCancelledAndNotSpent()
        {
            Level level = Level.Build(multiple => AddGoal<WinCollectTiles>(multiple).destroyTiles = new[] { ByColor(Six, 3) }, colliders: true);
            Camera camera;
            PowerUpEffect action = DroidPowerUp(level, out camera);
            List<string> steps = new List<string>();
            PowerUpEffect.OnPUPUsed += used => steps.Add("used");
            action.OnActionComplete += () => steps.Add("complete");
            // Only two tiles, so a single link.
            AbstractTile[] linked = { level.Tile(2, 0), level.Tile(2, 1) };

            action.Activate();
            Drag(camera, linked);
            Assert.True(HeadlessHost.RunUntil(() => steps.Contains("complete"), 600));

            // The action completes but is never counted as used.
            Assert.Equal(new[] { "complete" }, steps);
            Assert.True(action.wasDestroyEffectCanceled);
            // Both tiles survive the cancelled effect.
            Assert.All(linked, tile => Assert.False(tile == null));
        }

        [Fact]
        public void GoalSender_FliesTheTilesItsGoalCountsToTheFrame()
        {
            Level level = Level.Build(multiple => AddGoal<WinCollectTiles>(multiple).destroyTiles = new[] { ByColor(Six, 6) });
            SendSpecificTileToUI sender = new GameObject("GoalFrame").AddComponent<SendSpecificTileToUI>();
            // The frame sits away from the board, at (10, 5).
            sender.transform.position = new Vector3(10f, 5f, 0f);
            // Takes tiles of colour 6 only.
            sender.specificSenderData.isByColor = true;
            sender.specificSenderData.specificColor = Six;
            // Turned on by hand before any line is made.
            sender.Enable();
            List<string> flights = new List<string>();
            SendSpecificTileToUI.OnSpecificTileLaunchedToUI += (from, tile) => flights.Add("launched " + tile.tileColor);
            SendSpecificTileToUI.OnSpecificTileReachedUI += (from, tile) => flights.Add("reached " + tile.tileColor);

            // A line of 7 launches nothing.
            level.MakeLine(4, Seven);
            level.MakeLine(3, Six);
            // One launch for each destroyed tile of 6.
            Assert.Equal(new[] { "launched 6", "launched 6", "launched 6" }, flights);
            Assert.Equal(3, sender.fakeTilesFlying);

            // Within 1.5 s all three arrive, and no flying tile's sprite remains.
            HeadlessHost.Advance(1.5f);
            Assert.Equal(3, flights.Count(f => f == "reached 6"));
            Assert.Equal(0, sender.fakeTilesFlying);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<SpriteRenderer>());

            // Once its goal is shut down, the sender takes no more tiles.
            SendSpecificTileToUI.ShutDownSpecificTileSenderToUI(ByColor(Six, 6));
            level.MakeLine(2, Six);
            // Still 3 launched plus 3 reached; the new line of 6 adds no flight.
            Assert.Equal(6, flights.Count);
            Assert.False(sender.isCaptingTiles);
        }
    }
}
