using System.Collections.Generic;
using System.Linq;
using ObnoNex.Game.WorldRepresentation.Characters.AnimationBehaviours;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The characters of a level's charactersV2 (the layout puts the Character resource at the template's position, its
    /// model, a CharacterAnimator, comes from Resources, and its CharacterActions, built from the template's actions,
    /// play once the level is loaded), and the Gonk droid of a level's characters. Each level is played through the
    /// program's own loading, the player's moves as touches.
    /// </summary>
    public class CharacterV2Tests
    {
        const int ScavengerLevel = 28;
        const int GonkDroidLevel = 29;
        const int GonkDroidTemplateLevel = 30;
        const int HuridLevel = 9;
        const int HappaboreLevel = 10;

        const int Yellow = 4, Blue = 3, BlockerGrower = 16;

        /// <summary>The tiles put on board pieces while the test listens: the new tile and the one it took the place of.</summary>
        static List<KeyValuePair<AbstractTile, AbstractTile>> ListenToTilesPut()
        {
            var put = new List<KeyValuePair<AbstractTile, AbstractTile>>();
            AbstractBoardPiece.OnTileChanged += (piece, tile, old) => put.Add(new KeyValuePair<AbstractTile, AbstractTile>(tile, old));
            return put;
        }

        /// <summary>The player lines up tiles of the colour when the board offers it, else plays the first move it shows.</summary>
        static void PlayAMoveOf(Scene scene, int color)
        {
            List<PossibleMatch> moves = new List<PossibleMatch>();
            scene.Manager.matchesController.FindPossibleMatches(ref moves, true);
            PossibleMatch move = moves.FirstOrDefault(m => m.matcheableTiles.All(t => t.tileColor == color)) ?? moves.First();
            scene.Play(move);
        }

        static List<AbstractTile> Charged(Scene scene)
        {
            return scene.Grid.GetAllTilesInBoard().Where(t => t != null && t.GetComponentInChildren<TileIncremented>() != null).ToList();
        }

        static Match3BoardPiece Piece(Scene scene, int row, int col)
        {
            return (Match3BoardPiece)scene.Grid[row, col];
        }

        [Fact]
        public void Jakku28_TheScavengerDropsScrapOnANormalTileEveryTwoMoves_AndLeavesAfterThreeDrops()
        {
            Scene scene = Scene.Play("Jakku", ScavengerLevel);
            scene.PlayUntilStable();
            Character scavenger = Object.FindObjectOfType<Character>();
            Assert.Equal("Scavenger", scavenger.characterName);
            Assert.IsType<CharacterAnimator>(scavenger.Animator);
            var put = ListenToTilesPut();
            System.Func<List<KeyValuePair<AbstractTile, AbstractTile>>> drops = () => put.Where(p => p.Key is BlockerTile).ToList();

            // Its counter over it counts two of the player's moves; then it finds a normal tile and puts scrap in its place.
            scene.PlayAMove();
            scene.PlayUntilStable();
            HeadlessHost.Advance(2f);
            Assert.Empty(drops());
            scene.PlayAMove();
            scene.RunUntil(() => drops().Count == 1, "no scrap was dropped");
            KeyValuePair<AbstractTile, AbstractTile> drop = drops()[0];
            Assert.Equal(TileType.Normal, drop.Value.tileType);
            Assert.True(drop.Value == null);
            Assert.Same(drop.Key, drop.Key.BoardPiece.Tile);

            // Two more turns, and after its third drop it leaves the level.
            for (int move = 0; move < 4; move++)
            {
                scene.PlayUntilStable();
                HeadlessHost.Advance(2f);
                Assert.True(scavenger != null);
                scene.PlayAMove();
            }
            scene.RunUntil(() => scavenger == null, "the scavenger did not leave");
            Assert.Equal(3, drops().Count);
        }

        [Fact]
        public void GonkDroid_OnceItsYellowsAreCollected_ChargesBlueTilesOfTheGoal_TheLevelsDroidAndTheTemplateOne()
        {
            // Jakku 29: the droid of the level's characters walks to its place; its counter panel collects yellows.
            Scene scene = Scene.Play("Jakku", GonkDroidLevel);
            scene.PlayUntilStable();
            TileValueIncrementerBehaviour gonk = Object.FindObjectOfType<TileValueIncrementerBehaviour>();
            GonkDroidAnimationBehaviour droid = Object.FindObjectOfType<GonkDroidAnimationBehaviour>();
            scene.RunUntil(() => droid.IsCloseToDestination(), "the droid did not walk to its place");
            Assert.Equal("0/6", gonk.uiCounterPanel.score.text);
            var turns = new List<string>();
            AbstractBaseBehaviour.OnActionFinished += b => turns.Add(b.name);
            while (turns.Count == 0)
            {
                PlayAMoveOf(scene, Yellow);
                scene.PlayUntilStable();
            }

            // Its turn: it electrifies and charges three blue tiles (the goal's colour), each worth two from then on.
            Assert.True(LevelPlayTests.Played(droid.myAnimator, "Electrify"));
            List<AbstractTile> charged = Charged(scene);
            Assert.InRange(charged.Count, 1, 3);
            Assert.All(charged, t => Assert.Equal(Blue, t.tileColor));
            Assert.All(charged, t => Assert.Equal(2, t.TileValue));

            // Jakku 30: the template droid walks in, its counter over it collects yellows, then it electrifies and charges.
            scene = Scene.Open("Jakku", GonkDroidTemplateLevel);
            scene.PlayUntilStable();
            Character templateDroid = Object.FindObjectOfType<Character>();
            GonkDroidAnimator animator = Assert.IsType<GonkDroidAnimator>(templateDroid.Animator);
            scene.RunUntil(() => templateDroid.Actions.CurrentAction is CollectTileAction, "the droid did not walk to its place");
            Assert.True(Vector3.Distance(animator.characterTranform.position, animator.walkDestination.transform.position) <= 1f);
            while (!(templateDroid.Actions.CurrentAction is IncrementValueTileAction))
            {
                PlayAMoveOf(scene, Yellow);
                scene.PlayUntilStable();
            }
            scene.RunUntil(() => templateDroid.Actions.CurrentAction is CollectTileAction, "the droid did not charge tiles");
            Assert.True(LevelPlayTests.Played(animator.MyAnimator, "Electrify"));
            charged = Charged(scene);
            Assert.InRange(charged.Count, 1, 3);
            Assert.All(charged, t => Assert.Equal(Blue, t.tileColor));
            Assert.All(charged, t => Assert.Equal(2, t.TileValue));
        }

        [Fact]
        public void Takodana9_HuridStandsOnAHoleOfTheBoard_AndEveryTwoMovesJumpsToItsOtherPlatform_CrushingTheTileThere()
        {
            Scene scene = Scene.Play("Takodana", HuridLevel);
            scene.PlayUntilStable();
            Character hurid = Object.FindObjectOfType<Character>();
            HuridAnimator animator = Assert.IsType<HuridAnimator>(hurid.Animator);
            Match3BoardPiece start = Piece(scene, 1, 1), platform = Piece(scene, 4, 5);
            Vector3 startPosition = hurid.transform.position;

            // It stands on (1,1): the piece takes no tile while it is there.
            Assert.True(start.IsEmpty && !start.AllowTileFalling && start.Tile == null);

            scene.PlayAMove();
            scene.PlayUntilStable();
            HeadlessHost.Advance(2f);
            Assert.Equal(startPosition, hurid.transform.position);
            scene.PlayAMove();

            // After the second move it jumps to (4,5): the tile there is crushed and no other comes while it stands there;
            // (1,1) is given back to the board.
            scene.RunUntil(() => platform.IsEmpty && platform.Tile == null && start.Tile != null, "Hurid did not jump");
            scene.PlayUntilStable();
            Assert.True(platform.Tile == null);
            Assert.True(!start.IsEmpty && start.AllowTileFalling);
            Assert.False(platform.AllowTileFalling);
            Assert.NotEqual(startPosition, hurid.transform.position);
            Assert.True(LevelPlayTests.Played(animator.MyAnimator, "jumpLong"));
        }

        [Fact]
        public void Takodana10_TheHappaboreShakesScrapOntoTheBoard_ThenStampsATwoByTwoAreaFlat()
        {
            Scene scene = Scene.Play("Takodana", HappaboreLevel);
            scene.PlayUntilStable();
            Character happabore = Object.FindObjectOfType<Character>();
            HappaboreAnimator animator = Assert.IsType<HappaboreAnimator>(happabore.Animator);
            System.Func<List<AbstractTile>> scrap = () => scene.Grid.GetAllTilesInBoard().Where(t => t != null && t.tileType == BlockerGrower).ToList();

            // Three moves, and it shakes: two tiles of the board are replaced by scrap.
            for (int move = 0; move < 3; move++)
            {
                Assert.Empty(scrap());
                scene.PlayAMove();
                scene.PlayUntilStable();
            }
            scene.RunUntil(() => scrap().Count == 2, "the happabore did not shake scrap onto the board");
            Assert.True(animator.shakeParticles.isPlaying);
            Assert.All(Object.FindObjectsOfType<AbstractTile>(), t => Assert.Same(t, t.BoardPiece.Tile));

            // Three more, and it stamps on the place it found: the tiles of the 2x2 area from there go.
            for (int move = 0; move < 3; move++)
            {
                scene.PlayUntilStable();
                scene.PlayAMove();
            }
            scene.RunUntil(() => happabore.Actions.GetTemporalData("stampPlace") != null, "the happabore found no place to stamp");
            Vector2 place = (Vector2)happabore.Actions.GetTemporalData("stampPlace");
            List<AbstractTile> area = new List<AbstractTile>();
            for (int row = (int)place.y; row < Mathf.Min(place.y + 2, scene.Grid.numRows); row++)
                for (int col = (int)place.x; col < Mathf.Min(place.x + 2, scene.Grid.numColumns); col++)
                    area.Add(scene.Tile(row, col));
            scene.RunUntil(() => area.All(t => t == null), "the happabore did not stamp");
            Assert.True(LevelPlayTests.Played(animator.MyAnimator, "Stamp"));
            scene.PlayUntilStable();
        }

        [Fact]
        public void DestroyAndReplaceTilesActions_OfTwoWaves_FinishOnceAfterTheLastWave_AndDataWithoutWavesOrLayersReadsOneOfEach()
        {
            // Takodana 3: a blocker grower of two layers on (6,0). A character's actions: two waves of hits on it, read
            // without the layers a hit takes, and two waves of scrap on (0,6).
            Scene scene = Scene.Play("Takodana", 3);
            scene.PlayUntilStable();
            BlockerTile blocker = Assert.IsType<BlockerTile>(scene.Tile(6, 0));
            CharacterActions actions = new GameObject("Actions").AddComponent<CharacterActions>();
            actions.transform.parent = new GameObject("Character").AddComponent<Character>().transform;
            actions.Deserialize("[{\"DestroyTilesAction\": {\"keyForManageData\": \"target\", \"forceSizeOne\": true, \"waves\": 2}}, {\"ReplaceTilesAction\": "
                + "{\"keyForManageData\": \"scrapPlace\", \"forceSizeOne\": true, \"tileType\": {\"tileType\": 16}, \"waves\": 2}}]");
            actions.InitController();
            actions.SetTemporalData("target", new Vector2(0, 6));
            actions.SetTemporalData("scrapPlace", new Vector2(6, 0));
            int layersAtFinish = -1, finishes = 0;
            AbstractTile scrapAtFinish = null;
            actions.actions[0].OnFinishAction += () => { layersAtFinish = blocker.NumLayers; finishes++; };
            actions.actions[1].OnFinishAction += () => { scrapAtFinish = scene.Tile(0, 6); finishes++; };
            actions.actions.ForEach(action => action.OnEnter());

            // Each finishes once its second wave is done: the blocker has taken both hits, the second scrap is the one left.
            scene.RunUntil(() => finishes == 2, "the actions did not finish");
            HeadlessHost.Advance(1f);
            Assert.Equal(0, layersAtFinish);
            Assert.Equal(BlockerGrower, scrapAtFinish.tileType);
            Assert.Same(scrapAtFinish, scene.Tile(0, 6));
            scene.PlayUntilStable();

            // Their data read without the waves and layersToDestroy keys: one wave, one layer.
            var destroyData = new DestroyTilesAction.DestroyTilesActionData();
            destroyData.Deserialize(new Dictionary<string, object>());
            var replaceData = new ReplaceTilesAction.ReplaceTilesActionData();
            replaceData.Deserialize(new Dictionary<string, object> { { "tileType", new Dictionary<string, object>() } });
            Assert.Equal(new[] { 1f, 1f, 1f }, new[] { destroyData.waves, destroyData.layersToDestroy, replaceData.waves });
        }

        [Fact]
        public void AnActionGatedOnTheBoardsStartOrOnANewMove_CanExecuteOnceTheLevelIsLoaded_OrThePlayerHasMoved()
        {
            Scene scene = Scene.Play("Jakku", 7);
            System.Func<AbstractAction.AbstractActionData.BoardEvents, AbstractAction> gated = boardEvent =>
            {
                DestroyTilesAction action = new GameObject("Gated").AddComponent<DestroyTilesAction>();
                action.editorData.executeOnEvent = boardEvent;
                action.InitComponent();
                return action;
            };
            AbstractAction onBoard = gated(AbstractAction.AbstractActionData.BoardEvents.OnBoardInitiated);
            AbstractAction onMove = gated(AbstractAction.AbstractActionData.BoardEvents.OnNewMove);
            Assert.False(onBoard.CanExecute || onMove.CanExecute);

            scene.PlayUntilStable();
            Assert.True(onBoard.CanExecute);
            Assert.False(onMove.CanExecute);
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.True(onMove.CanExecute);
        }
    }
}
