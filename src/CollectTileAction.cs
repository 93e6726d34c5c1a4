/*
 * Tracks how many tiles of one configured type or colour have been destroyed and shows the
 * progress in a counter that follows the character. A CheckDestroyTiles instance reports each
 * destroyed tile, which is then flown as a fake tile to the counter. The action finishes only once
 * the target is complete and every flight has landed. A win or a loss stops new flights. The
 * counter is built when the game UI reports it is ready, shown while the action is entered and
 * hidden on exit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using Core.Json.Levels;
using CharactersSerializer = Core.Json.Levels.CharactersSerializer;
using ObnoNex.AppManager;
using ObnoNex.UI;

public class CollectTileAction : AbstractAction
{
    /// <summary>
    /// Null until the game UI initializes. While it is null, destroyed tiles start no flights and
    /// BlockUI does nothing.
    /// </summary>
    protected UICounter uiCounter;
    /// <summary>
    /// Number of fake tiles still in flight. WaitUntilReach holds the finish until this count drops
    /// back to zero.
    /// </summary>
    private int pendingTiles = 0;
    /// <summary>
    /// Set by either a win or a loss. After that, destroyed tiles no longer spawn flights or change
    /// pendingTiles.
    /// </summary>
    private bool gameEnded = false;

    public CollectTileActionData editorData = new CollectTileActionData();
    protected CheckDestroyTiles destroyChecker = new CheckDestroyTiles();

    protected CollectTileActionData Data { get { return (CollectTileActionData)data; } }

    public override void InitComponent()
    {
        base.InitComponent();
        // The checker is initialised with the runtime data's destroyData. Its progress values are
        // therefore that same object, which is shared with editorData.
        destroyChecker.Init(Data.destroyData);
        destroyChecker.OnTileDestroyed += HandleOnTileDestroyed;
        destroyChecker.OnFullDestroyed += HandleOnFullDestroyed;
        // DestroyComponent removes each of these handlers again, so the static events stop calling
        // into a removed action.
        GameUiController.OnSWUiInitialized += OnSWUiInitialized;
        Match3Logic.OnWinGame += Match3Logic_OnEndGame;
        Match3Logic.OnLoseGame += Match3Logic_OnEndGame;
    }

    public override void InitData()
    {
        data = new CollectTileActionData(editorData);
    }

    public override void DestroyComponent()
    {
        base.DestroyComponent();
        destroyChecker.OnTileDestroyed -= HandleOnTileDestroyed;
        destroyChecker.OnFullDestroyed -= HandleOnFullDestroyed;
        destroyChecker.Destroy();
        GameUiController.OnSWUiInitialized -= OnSWUiInitialized;
        Match3Logic.OnWinGame -= Match3Logic_OnEndGame;
        Match3Logic.OnLoseGame -= Match3Logic_OnEndGame;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        BlockUI(false);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override void OnExit()
    {
        base.OnExit();
        BlockUI(true);
    }

    void Match3Logic_OnEndGame()
    {
        gameEnded = true;
    }

    void HandleOnTileDestroyed(DestroyTilesPair pair, AbstractTile tile)
    {
        if (!gameEnded && IsInitiated && uiCounter != null)
        {
            pendingTiles++;
            Vector3 uiPosInScreen = uiCounter.transform.position;
            // The counter is drawn by the UI camera. Its position is converted to screen space,
            // then into the game camera's world space, to give the fly target.
            Vector3 pos = Match3Manager.Instance.gameCamera.ScreenToWorldPoint(SWGame.Instance.UI.uiCamera.WorldToScreenPoint(uiPosInScreen));

            RenneZoUtils.TweenMoveProperties properties = new RenneZoUtils.TweenMoveProperties();
            Singleton<RenneZoUtils>.Instance.CreateFakeTileAndMoveTo(tile, pos, properties,
                delegate(GameObject fakeTile) {
                    //Add changes to fake tile before it moves
                },
                delegate(GameObject fakeTile) {
                    // The landing refreshes the counter from pair, so the shown count catches up
                    // only as each fake tile arrives.
                    pendingTiles--;
                    UpdateUICounter(pair);
                });
        }
    }

    public void SetCollectorValue(int _current, int _total = -1)
    {
        int current = _current;
        // A total of -1 keeps the existing target. For example, SetCollectorValue(3) with number
        // 10 shows "3/10" and a progress of 0.3.
        int number = (_total != -1) ? _total : destroyChecker.TileData.number;
    
        UpdateUICounter(current, number);

        destroyChecker.TileData.current = current;
        destroyChecker.TileData.number = number;
    }

    void HandleOnFullDestroyed(DestroyTilesPair pair, AbstractTile tile)
    {
        // Unity's overloaded null check is true for a destroyed component, so no coroutine starts
        // on an action that no longer exists.
        if (this != null)
            StartCoroutine(WaitUntilReach());
    }

    IEnumerator WaitUntilReach()
    {
        // The in-flight count must reach zero and the action must be executing. A target completed
        // before entry therefore finishes only once the action is entered.
        while (pendingTiles > 0 || !executing)
        {
            yield return null;
        }

        RaiseOnFinishAction();
    }

    void OnSWUiInitialized()
    {
        CreateUIPanel();
    }

    void UpdateUICounter(DestroyTilesPair pair)
    {
        UpdateUICounter(pair.current, pair.number);
    }

    void UpdateUICounter(int current, int number)
    {
        uiCounter.SetText(string.Format("{0}/{1}", current, number));
        // The float cast keeps the fraction: 3/10 gives 0.3 rather than the 0 of integer division.
        uiCounter.SetProgress(((float)(current)) / number);
    }

    void CreateUIPanel()
    {
        uiCounter = SWGame.Instance.UI.CreateNewUICounter(Resources.Load<UICounter>("UICounter"));
        uiCounter.SetTransformToFollow(Character.Animator.UITransform);

        // With no sprite name, the thumbnail comes from the atlas under the colour's name plus
        // ".png". Otherwise the stored name is loaded from Resources.
        if (string.IsNullOrEmpty(Data.SpriteName))
        {
            string name = Match3Manager.Instance.colorsAsset.GetName(Data.destroyData.tileColor);
            Data.destroyData.specificTileThumbnail = DordaTo.Instance.atlasLoader.GetUISpriteFromAtlas(name + ".png");
        }
        else
        {
            Data.destroyData.specificTileThumbnail = Resources.Load<Sprite>(Data.SpriteName);
        }

        uiCounter.SetImage(Data.destroyData.specificTileThumbnail);

        // The counter starts hidden. BlockUI(false) in OnEnter fades it in.
        uiCounter.FadeOut();
        UpdateUICounter(Data.destroyData);
    }

    void BlockUI(bool val)
    {
        if (uiCounter != null)
        {
            if (val)
                uiCounter.FadeOut();
            else
                uiCounter.FadeIn();

            uiCounter.Block(val);
            // Showing and hiding both refresh the counter from the checker's current progress.
            UpdateUICounter(destroyChecker.TileData);
        }
    }

    #region Serialization
    public override System.Collections.Generic.Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> jsonData = new Dictionary<string, object>()
        {
            {this.GetType().Name, Data.Serialize()},
        };

        return jsonData;
    }

    public override void Deserialize(object actionSerializer)
    {
        this.editorData = new CollectTileActionData();
        this.editorData.Deserialize(actionSerializer);
    }

    [System.Serializable]
    public class CollectTileActionData : AbstractAction.AbstractActionData
    {
        public DestroyTilesPair destroyData = new DestroyTilesPair();
        public Core.Json.Levels.CharactersSerializer.CharactersRecipesOffset recipeOffset = new Core.Json.Levels.CharactersSerializer.CharactersRecipesOffset();
        string spriteName = string.Empty;

        public CollectTileActionData(){ }

        public CollectTileActionData(CollectTileActionData other)
        {
            // destroyData is shared with the editor data rather than copied, so progress written
            // through the checker also changes the editor copy. recipeOffset is shared the same way.
            this.destroyData = other.destroyData;
            this.recipeOffset = other.recipeOffset;
            // This constructor does not call the base copy constructor, so it copies
            // destroyAfterExecute directly.
            this.destroyAfterExecute = other.destroyAfterExecute;
            this.spriteName = other.spriteName;
        }

        public string SpriteName { get { return spriteName; } }

        public override void InitFlags()
        {
            base.InitFlags();
            showInLevelEditor = true;
        }

        #region Serialization

        public override System.Collections.Generic.Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> serializedData = base.Serialize();
            serializedData.Add("tileType", this.destroyData.tileType);
            serializedData.Add("isByColor", this.destroyData.isByColor);
            serializedData.Add("tileColor", this.destroyData.tileColor);
            serializedData.Add("number", this.destroyData.number);
            serializedData.Add("current", this.destroyData.current);
            // Only the sprite's name is written. Deserialize reads it back into spriteName, which
            // CreateUIPanel loads from Resources.
            serializedData.Add("specificTileThumbnail", (this.destroyData.specificTileThumbnail != null) ? this.destroyData.specificTileThumbnail.name : string.Empty);
            serializedData.Add("mediumOffset", this.recipeOffset.mediumOffset);
            serializedData.Add("hardOffset", this.recipeOffset.hardOffset);
            return serializedData;
        }

        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);

            this.destroyData = new DestroyTilesPair();
            this.recipeOffset = new Core.Json.Levels.CharactersSerializer.CharactersRecipesOffset();
            var data = (Dictionary<string, object>)jsonData;
            this.destroyData.tileType = RenneZoUtils.TryGetValue(data, "tileType", 0);
            this.destroyData.isByColor = RenneZoUtils.TryGetValue(data, "isByColor", false);
            this.destroyData.tileColor = RenneZoUtils.TryGetValue(data, "tileColor", 0);
            this.destroyData.number = RenneZoUtils.TryGetValue(data, "number", 0);
            this.destroyData.current = RenneZoUtils.TryGetValue(data, "current", 0);
            this.spriteName = RenneZoUtils.TryGetValue(data, "specificTileThumbnail", string.Empty);
            // Missing offsets load as -1.
            this.recipeOffset.mediumOffset = RenneZoUtils.TryGetValue(data, "mediumOffset", -1);
            this.recipeOffset.hardOffset = RenneZoUtils.TryGetValue(data, "hardOffset", -1);
        }
        #endregion
    }
    #endregion
}
