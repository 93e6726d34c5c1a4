/*
 * Drives the versus goal frame: player portraits, the remaining counter and which player appears
 * active. InitComponent is called after Awake. It starts loading the portrait atlas in a
 * coroutine, sets the counter, shows the player's turn, and subscribes to goal and turn events,
 * which OnDestroy removes. Portraits come from an asset bundle or, when that bundle is excluded,
 * from Resources, and sprites are then matched by name. The first turn change toggles on and off
 * objects directly; later ones play animator states.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using UnityEngine.UI;
using TMPro;
using ObnoNex.AppManager;
using ElmeNex;
using ObnoNex.Maps;
using ObnoNex.Utils;
using UnityEngine.SceneManagement;
using AssetBundles;

public class VersusGoalFrameUI : MonoBehaviour
{
    /// <summary>
    /// Appended to a player key to look up that player's base portrait sprite name.
    /// </summary>
    private const string VS_KEY = "Vs";
    /// <summary>
    /// Appended to the base name to get the inactive portrait sprite.
    /// </summary>
    private const string VS_KEY_OFF = "_BN";

    private const int PLAYER_1_INDEX = 0;
    private const int PLAYER_2_INDEX = 1;

    [Header("References")]
    public RectTransform separator;
    public GameObject check;
    public Image tileIcon;

    [Header("Players Config")]
    public VersusPlayerConfig[] playersConfig;

    public TextMeshProUGUI playerTilesRemainingCount;
    public Image tickCompleted;

    [Header("Animation")]
    public string player1OnAnimatorState = "Versus_P1_On";
    public string player2OnAnimatorState = "Versus_P2_On";

    private Sprite[] gameAtlas;
    private float percentToWin;
    private PortraitAtlasLoader portraitAtlas;

    private Animator anim;
    /// <summary>
    /// True until the first turn change, which toggles objects with the animator off.
    /// </summary>
    private bool firsTurn = true;

    // Use this for initialization
    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// The initial display assumes playerTurn and is shown before the event listeners are added.
    /// </summary>
    public void InitComponent(string [] playerKeys, int currentTilesToReach)
    {
        StartCoroutine(LoadPortraitAtlas(playerKeys));
        // Listen updates.
        UpdateCounter(currentTilesToReach.ToString());
        BattleController_OnTurnChanged(BattleController.TurnStates.playerTurn);

        AbstractWinCondition.OnUpdateGoalInfo += AbstractWinCondition_OnUpdateGoalInfo;
        BattleController.OnTurnChanged += BattleController_OnTurnChanged;
    }

    IEnumerator LoadPortraitAtlas(string [] playerKeys)
    {
        // The bundle name depends on the current chapter name, lowercased.
        var bundle = "textures/atlas/portrait/" + Singleton<BlackBoard>.Instance.chapterName.ToLower();
        if (!Singleton<DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(bundle))
        {
            // Polls every 0.1s until the bundle manifest has downloaded, unless bundles are
            // simulated in the editor.
            while (Singleton<GalsaTec>.Instance.ManifestDownloaded == false && !GalsaTec.SimulateAssetBundleInEditor)
                yield return new WaitForSeconds(0.1f);

            // On a restart, the atlas is taken from LoadAsset's return value at once; otherwise
            // the coroutine waits for the async callback to set it.
            if (Singleton<BlackBoard>.Instance.isRestart)
                portraitAtlas = Singleton<GalsaTec>.Instance.LoadAsset<GameObject>(bundle, "PortraitAtlas").GetComponent<PortraitAtlasLoader>();
            else
                yield return Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync(bundle, "PortraitAtlas", (GameObject obj) => portraitAtlas = obj.GetComponent<PortraitAtlasLoader>());
        }
        else
        {
            portraitAtlas = (Resources.Load("PortraitAtlas") as GameObject).GetComponent<PortraitAtlasLoader>();
        }

        // Player i's key fills player i's config; empty keys or missing configs are skipped.
        for (int i = 0; i < playerKeys.Length; i++)
        {
            var playerKey = playerKeys[i];
            if (string.IsNullOrEmpty(playerKey))
                continue;

            VersusPlayerConfig playerConfig = GetPlayerConfig(i);
            if (playerConfig == null)
                continue;

            // Example: key "X" looks up "XVs"; a base name "p" then sets the on sprite from "p"
            // and the off sprite from "p_BN".
            string basePortraitSpriteName = Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromKey(playerKey + VS_KEY);
            basePortraitSpriteName = basePortraitSpriteName.Replace(".png", string.Empty);

            if (string.IsNullOrEmpty(basePortraitSpriteName))
                continue;

            if (playerConfig.portraitOn != null)
                playerConfig.portraitOn.sprite = GetPortraitSpriteFromAtlas(basePortraitSpriteName);

            if (playerConfig.portraitOff != null)
                playerConfig.portraitOff.sprite = GetPortraitSpriteFromAtlas(basePortraitSpriteName + VS_KEY_OFF);
        }
    }

    /// <summary>
    /// Matches case-insensitively and ignores .png on both sides, returning the first match or
    /// null. It needs portraitAtlas to be loaded.
    /// </summary>
    public Sprite GetPortraitSpriteFromAtlas(string spriteName)
    {
        // Elimino la extensión.
        string sn = spriteName.ToLower().Replace(".png", string.Empty);
        string tempSpriteName;

        // Recorro los elementos del atlas.
        foreach (var item in portraitAtlas.sprites)
        {
            // El nombre del elementos en el atlas sin extensión.
            tempSpriteName = item.name.ToLower().Replace(".png", string.Empty);

            if (tempSpriteName == sn)
                return item;
        }

        return null;
    }

    private void OnDestroy()
    {
        AbstractWinCondition.OnUpdateGoalInfo -= AbstractWinCondition_OnUpdateGoalInfo;
        BattleController.OnTurnChanged -= BattleController_OnTurnChanged;

        AssetBundleDownloadManager.UnloadAssetBundle("textures/atlas/pack1");
    }

    void AbstractWinCondition_OnUpdateGoalInfo(AbstractWinCondition winCondition, string newPercentage, string variation, AbstractTile arg4)
    {
        // Only battle-mode goal updates change the counter, and the text is passed as received.
        if (winCondition is SWBattleModeWinCondition)
            UpdateCounter(newPercentage);
    }

    private void BattleController_OnTurnChanged(BattleController.TurnStates obj)
    {
        // Without an Animator, objects are always toggled directly.
        if (anim == null)
            ChangePlayerActivation(obj);
        else
        {
            if (firsTurn)
            {
                // The first turn disables the animator and toggles objects; later turns re-enable
                // it and play a state instead.
                anim.enabled = false;
                ChangePlayerActivation(obj);
            }
            else
            {
                anim.enabled = true;
                AnimateVersusPlayers(obj);
            }
        }
        firsTurn = false;
    }

    private void ChangePlayerActivation(BattleController.TurnStates turnState)
    {
        var p1 = GetPlayerConfig(PLAYER_1_INDEX);
        var p2 = GetPlayerConfig(PLAYER_2_INDEX);

        // Needs both configs and all four objects; otherwise nothing changes.
        if (p1 == null || p2 == null)
            return;

        GameObject gameObjecPlayerOnPlayer1 = p1.gameObjectOn;
        GameObject gameObjecPlayerOffPlayer1 = p1.gameObjectOff;
        GameObject gameObjecPlayerOnPlayer2 = p2.gameObjectOn;
        GameObject gameObjecPlayerOffPlayer2 = p2.gameObjectOff;

        if (gameObjecPlayerOnPlayer1 == null || gameObjecPlayerOffPlayer1 == null ||
            gameObjecPlayerOnPlayer2 == null || gameObjecPlayerOffPlayer2 == null)
            return;

        // Turn states other than these two leave the objects as they are.
        switch (turnState)
        {
            case BattleController.TurnStates.playerTurn:
                gameObjecPlayerOnPlayer1.SetActive(true);
                gameObjecPlayerOffPlayer1.SetActive(false);
                gameObjecPlayerOnPlayer2.SetActive(false);
                gameObjecPlayerOffPlayer2.SetActive(true);
                break;
            case BattleController.TurnStates.enemyTurn:
                gameObjecPlayerOnPlayer1.SetActive(false);
                gameObjecPlayerOffPlayer1.SetActive(true);
                gameObjecPlayerOnPlayer2.SetActive(true);
                gameObjecPlayerOffPlayer2.SetActive(false);
                break;
        }
    }

    private void AnimateVersusPlayers(BattleController.TurnStates turnState)
    {
        // Turn states other than these two play nothing.
        switch (turnState)
        {
            case BattleController.TurnStates.playerTurn:
                anim.Play(player1OnAnimatorState);
                break;
            case BattleController.TurnStates.enemyTurn:
                anim.Play(player2OnAnimatorState);                
                break;
        }
    }

    void UpdateCounter(string newCount)
    {
        // Non-numeric text leaves the display untouched. For example, "5" shows 5 and hides the
        // tick, while "0" or "-2" hides the count and shows the tick.
        int value = -100;
        if (int.TryParse(newCount, out value))
        {
            playerTilesRemainingCount.text = newCount;
            playerTilesRemainingCount.gameObject.SetActive(value > 0);
            tickCompleted.gameObject.SetActive(value <= 0);
        }
    }

    private VersusPlayerConfig GetPlayerConfig(int index)
    {
        // An out-of-range index gives null, which callers treat as a reason to skip.
        if (index < 0 || index >= playersConfig.Length)
            return null;
        return playersConfig[index];
    }
}
