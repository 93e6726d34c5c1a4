/*
 * Draws an immediate-mode cheat panel that lets a tester change currency, lives, moves, level
 * progression, power-ups, tutorials and language, and wipe save data. OnGUI always draws a toggle
 * button. When the panel is on, OnGUI picks one area to draw from the last loaded scene name, kept
 * by the sceneLoaded handler, and from which singletons are valid. Each area calls small helpers
 * that render GUILayout controls and, on click, write through the singleton instances and usually
 * save the game. Map unlocking runs AddLevelsToProgression, then the ClearPath coroutine that
 * replaces the level buttons, then UnlockPowerUpsForLevel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using static Localization;
using ObnoNex.AppManager;
using ObnoNex.DroidBay;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;
using UnityEngine.SceneManagement;
using Core.Json.Levels;
using SaveGame.Areas;

/// <summary>
/// With this attribute Unity also calls OnEnable, OnDisable and OnGUI while the editor is not in
/// play mode.
/// </summary>
[ExecuteInEditMode]
public class CheatController : MonoBehaviour
{
    /// <summary>
    /// Panel rectangle in screen pixels, shared by the main, droid bay and game areas and shifted
    /// by DrawMapArea: full width from the left edge, covering the lower 35% of the screen.
    /// </summary>
    private float heightStartAt;
    private float widthStartAt;
    private float sizeHeight;
    private float sizeWidth;
    /// <summary>
    /// The value is derived from Screen.height. It is recomputed in OnEnable and on each toggle
    /// so the panel follows the current resolution.
    /// </summary>
    private int minHeight;
    /// <summary>
    /// Width and height limit of the red close button; DrawMapArea also uses it to grow its area
    /// upward by the same amount.
    /// </summary>
    private int exitButtonSize = 30;
	
    /// <summary>
    /// Raised after the Set button writes a new coin value, so listeners can react to the change.
    /// </summary>
    public static event Action OnHardCoinsValueChanged;
    public static event Action OnSoftCoinsValueChanged;
	
    //#########################################
    // Varibales
    //#########################################

    [HideInInspector]
    public bool isOn;

    /// <summary>
    /// Holds the ForceDifficulty toolbar's return value, so it stays an index into
    /// toolbarDifficulty's four labels.
    /// </summary>
    [HideInInspector]
    public int forceDifficulty; // 0 OFF - 1 EASY - 2 MEDIUM - 3 HARD

    /// <summary>
    /// Holds the InfinitePowerUps toolbar's return value, an index into toolbarPowerUps' two
    /// labels.
    /// </summary>
    [HideInInspector]
    public int infinitePowerUps; // 0 OFF - 1 ON
	
    public Texture2D background;
    /// <summary>
    /// Filled in the inspector and read by UnlockPowerUpsForLevel; an entry is granted once the
    /// unlocked level number reaches its unlockLevel.
    /// </summary>
    public List<PowerUpsUnlockInfo> powerUpsUnlockData;
    /// <summary>
    /// Created lazily in OnGUI, because GUI.skin can only be read during a GUI call.
    /// </summary>
    private GUIStyle areaStyle;

    /// <summary>
    /// Raw text of the Unlock Until field, kept between GUI passes so typing persists; it is parsed
    /// only when Unlock is clicked.
    /// </summary>
    private string levelToUnlock;
    private string[] toolbarDifficulty;
    /// <summary>
    /// Values shown in the currency text fields; int.TryParse rewrites them on every GUI pass.
    /// </summary>
    private int softCoins = 0;
    private int hardCoins = 0;
    private string[] toolbarPowerUps;
    /// <summary>
    /// Last loaded scene name, set by SceneManager_sceneLoaded; null until a scene loads after the
    /// handler is registered.
    /// </summary>
    private string currentLoadedScene;
    /// <summary>
    /// Stored back from BeginScrollView each pass so the language list keeps its scroll offset.
    /// </summary>
    private Vector2 laguagesScrollPosition;
    
    /// <summary>
    /// Scene objects toggled by Performance, found by name on first click and reused afterwards.
    /// </summary>
    private GameObject backgroundCamera; 
    private GameObject world3d; 
	private GameObject mainCanvas;
    private GameObject upperCanvas;
    private GameObject boardCameras;
    private GameObject windowManager; 
	private GameObject renderCamera; 
	private GameObject worldRepresentation; 
	private GameObject light; 
    private GameObject bb8; 
    /// <summary>
    /// Chooses which tutorial button to show; it starts true and changes only when this panel
    /// toggles tutorials.
    /// </summary>
    private bool activeTutorials = true;

    //#########################################
    // Detect Events
    //#########################################

    private void OnEnable()
    {
        // With a 1920 pixel tall screen this gives 57 (57.6 truncated), the minimum height of most
        // controls.
        minHeight = (int)(Screen.height * 0.03F);
		
        //#########################################
        // Variables Initialization	
        //#########################################
        isOn = false;
        // Both toggles return to OFF each time the component is enabled.
        forceDifficulty = 0;
        infinitePowerUps = 0;

        widthStartAt = 0.0F;
        // On a 1080 pixel screen the panel starts at y 702 and is 378 tall, so it ends at the
        // bottom edge.
        heightStartAt = Screen.height *.65f;
        sizeHeight = Screen.height *.35f;
        sizeWidth = Screen.width;

        softCoins = 0;
        hardCoins = 0;
        levelToUnlock = string.Empty;
        // Label order matches the forceDifficulty values, so toolbar index and field value agree.
        toolbarDifficulty = new string[] { ("Off").ToUpper()
                                          , ("Easy").ToUpper()
                                          , ("Medium").ToUpper()
                                          , ("Hard").ToUpper()
        };

        toolbarPowerUps = new string[] { ("Off").ToUpper(), ("On").ToUpper() };

        // In play mode the component turns itself off right after initialising, which stops OnGUI.
        if (Application.isPlaying)
        {
            Debug.Log("Cheat Controller Disabled", Color.red);
            this.enabled = false;
        }

        // Keeps currentLoadedScene up to date; OnDisable removes the handler so a disabled
        // component is not called back.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;

    }

    /// <summary>
    /// Repeats the screen-dependent part of OnEnable so the panel fits the resolution at the moment
    /// it is toggled; widthStartAt stays 0.
    /// </summary>
    private void ResetScreenVariables()
    {
        
        minHeight = (int)(Screen.height * 0.03F);
        heightStartAt = Screen.height *.65f;
        sizeHeight = Screen.height *.35f;
        sizeWidth = Screen.width;
    }
    private void OnDisable()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    //#########################################
    // Draw
    //#########################################
    private void OnGUI()
    {
		
        if (areaStyle == null)
        {
            areaStyle = new GUIStyle(GUI.skin.box);
            areaStyle.normal.background = this.background;
            areaStyle.stretchWidth = areaStyle.stretchHeight = true;
            areaStyle.normal.textColor = Color.black;
            
        }
		
        // The toggle sits in a fixed 200 by 30 area, 70 pixels from the top at the right edge, and
        // is drawn even while the panel is hidden so it can be reopened.
        GUILayout.BeginArea(
            new Rect(
                (Screen.width) - 200,
                70.0f,
                200.0f,
                30.0f
            )
            , string.Empty, areaStyle
        );
        if (GUILayout.Button(("Cheat Show/Hide").ToUpper()))
        {
            ResetScreenVariables();
            
            isOn = !isOn;
        }
        GUILayout.EndArea();

        if (!isOn) return;

        // Order matters: the main scene name wins, droid bay is chosen only when no MapFSM is
        // valid, and MapFSM is preferred over Match3Manager. When none match, only the toggle
        // button shows.
        if (currentLoadedScene == "1_Main")
        {
            DrawHomeMainArea();
        }
        else if (!Singleton<MapFSM>.IsInstanceValid && Singleton<DroidBayFSM>.IsInstanceValid)
        {
            DrawDroidBayArea();
        }
        else if (Singleton<MapFSM>.IsInstanceValid)
        {
            DrawMapArea();
        }
        else if (Singleton<Match3Manager>.IsInstanceValid)
        {
            
            DrawGameArea();
        }
    }

    /// <summary>
    /// On click, deletes the save file and the persistent Json folder, then clears Unity's cache
    /// and all PlayerPrefs, calls memoryCard.ResetData and quits the application.
    /// </summary>
    void ResetAndShutDown()
    {
        if (GUILayout.Button(("Reset and shut down").ToUpper(), GUILayout.MinHeight(minHeight)))
        {
            // Only the file deletions are inside the try, so an IO error is logged and the
            // remaining resets and the quit still run.
            try
            {
                if (System.IO.File.Exists(DordaTo.JSON_PERSISTENT_FULL_PATH + "SaveGame.json"))
                {
                    System.IO.File.Delete(DordaTo.JSON_PERSISTENT_FULL_PATH + "SaveGame.json");
                }
                if (System.IO.Directory.Exists(Application.persistentDataPath + "/Json"))
                {
                    System.IO.Directory.Delete(Application.persistentDataPath + "/Json", true);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            Caching.CleanCache();
            PlayerPrefs.DeleteAll();
            ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.memoryCard.ResetData();
            Application.Quit();
        }
    }

    /// <summary>
    /// Asks the cloud manager to delete the remote save; local files are not touched here.
    /// </summary>
    private void RemoveFromCloud() {
        if (GUILayout.Button("Remove save game from cloud".ToUpper(), GUILayout.MinHeight(minHeight)))
        {
            ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.cloudManager.DeleteSaveGame();
        }
    }

    /// <summary>
    /// One button per ForceLanguagesEnum value; a click sets forceLanguage and stores that value in
    /// languangesAvailables.
    /// </summary>
    void ShowChangeLanguage()
    {
        GUILayout.Space(20);
        GUILayout.Label(("Languages selection").ToUpper(), GUILayout.MinHeight(minHeight));
		
        laguagesScrollPosition = GUILayout.BeginScrollView(laguagesScrollPosition);
		
        Array enumValues = Enum.GetValues(typeof(ForceLanguagesEnum));

        foreach (var enumValue in enumValues)
        {
            if (GUILayout.Button(enumValue.ToString(), GUILayout.MinHeight(minHeight)))
            {
                ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.forceLanguage = true;
            
                ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.languangesAvailables =
                    (ForceLanguagesEnum)enumValue;
            }
        }

        GUILayout.EndScrollView();
    }

    void DrawExitButton()
    {
        GUILayout.BeginHorizontal();
			
        // GUI.color tints every control drawn after it, so it is set back to white after the
        // button.
        GUI.color = Color.red;
        if (GUILayout.Button(("x").ToUpper(), GUILayout.MaxWidth(exitButtonSize), GUILayout.MaxHeight(exitButtonSize)))
        {
            // Disabling this component stops OnGUI, so the whole panel disappears along with the
            // FPSCounter found in the scene.
            this.enabled = false;
            FPSCounter fpsCounter = FindObjectOfType<FPSCounter>();
            fpsCounter.enabled = false;
            return;
        }
        GUI.color = Color.white;
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// The main scene area offers only save wiping, cloud removal and language choice.
    /// </summary>
    void DrawHomeMainArea()
    {
        GUILayout.BeginArea(
            new Rect(
                widthStartAt,
                heightStartAt,
                sizeWidth,
                sizeHeight
            ), "Home Main Cheats", areaStyle
        );
        DrawExitButton();
        GUILayout.Space(20);
        ResetAndShutDown();
        RemoveFromCloud();
        ShowChangeLanguage();
        
        
        GUILayout.EndArea();
    }
    /// <summary>
    /// The droid bay area adds currency, tutorial and planet unlocking controls to the language
    /// list.
    /// </summary>
    void DrawDroidBayArea()
    {
        GUILayout.BeginArea(
            new Rect(
                widthStartAt,
                heightStartAt,
                sizeWidth,
                sizeHeight
            ), $"DroidBay Cheats", areaStyle
        );

        DrawExitButton();
        GUILayout.Space(20);

        SetSoftCoins();
        SetHardCoins();
        GUILayout.Space(20);
        TutorialsActivation();
        GUILayout.Space(20);
        UnlockPlanetButton();

        ShowChangeLanguage();

        GUILayout.EndArea();
    }

    /// <summary>
    /// Shows one button at a time and flips activeTutorials after calling the tutorials manager, so
    /// the next pass shows the opposite action.
    /// </summary>
    private void TutorialsActivation()
    {
        if (activeTutorials)
        {
            if (GUILayout.Button(("Deactivate tutorials").ToUpper(), GUILayout.MinHeight(minHeight)))
            {
                ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.tutorialsManager.DeactivateGenerator();
                activeTutorials = false;
            }
        }
        else
        {
            if (GUILayout.Button(("Activate tutorials").ToUpper(), GUILayout.MinHeight(minHeight)))
            {
                ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.tutorialsManager.ActivateGenerator();
                activeTutorials = true;
            }
        }
    }

    /// <summary>
    /// The button appears only while the current droid bay chapter is locked. A click unlocks it
    /// and fills progression for the chapter named by previousChapterCompleted using that chapter's
    /// core level count; with 12 levels, indices 0 to 10 are recorded.
    /// </summary>
    private void UnlockPlanetButton()
    {
        string chapter = DroidBayFSM.Instance.CurrentMemoryData.memoryName;

        if (DordaTo.Instance.memoryCard.progression.IsLockedProgression(chapter, "coreMemories"))
        {
            if (GUILayout.Button(("Unlock Planet").ToUpper(), GUILayout.MinHeight(minHeight)))
            {
                string previousChapter = DordaTo.Instance.configuration.progression.GetChapterInfo(chapter).previousChapterCompleted;

                int levelsCount = LevelDataController.GetCoreLevelsCount(DordaTo.Instance.gameLevels, previousChapter);
                DordaTo.Instance.memoryCard.progression.LockProgression(chapter, "coreMemories", false);
                AddLevelsToProgression(levelsCount, previousChapter);
            }
            Singleton<DordaTo>.Instance.configuration.assetBundles.AutoLoadBundles();
        }
    }

    /// <summary>
    /// The area starts exitButtonSize higher and is that much taller, so its bottom edge matches
    /// the others: at 1080 pixels it spans y 672 to 1080.
    /// </summary>
    void DrawMapArea()
    {
        GUILayout.BeginArea(
            new Rect(
                widthStartAt,
                heightStartAt - exitButtonSize,
                sizeWidth,
                sizeHeight + exitButtonSize
            ), $"Map Cheats", areaStyle
        );

        GUILayout.BeginVertical();

        DrawExitButton();
        GUILayout.Space(20);
        SetSoftCoins();
        SetHardCoins();
        GUILayout.Space(20);
        DrawLifes();
        GUILayout.Space(20);
        UnlockAll();
        Space();

        UnlockUntil();
        Space();
        ForceDifficulty();

        ShowChangeLanguage();

        GUILayout.EndVertical();

        GUILayout.EndArea();
    }

    /// <summary>
    /// Shows the current lives; Add calls IncrementLives(1).
    /// </summary>
    public void DrawLifes()
    {
        GUILayout.BeginHorizontal();
        GUI.color = Color.black;
        GUILayout.Label("Lifes: " + Singleton<DordaTo>.Instance.memoryCard.health.Lives);
        if (GUILayout.Button(("Add Life")))
        {
            Singleton<DordaTo>.Instance.healthController.IncrementLives(1);
        }
        // The button is evaluated before the lives check, so it is always drawn and a click at
        // zero lives does nothing.
        if (GUILayout.Button(("Remove Life")) && Singleton<DordaTo>.Instance.memoryCard.health.Lives > 0)
        {
            Singleton<DordaTo>.Instance.healthController.ConsumeLife();
        }
        GUI.color = Color.white;
        GUILayout.EndHorizontal();
    }
    /// <summary>
    /// Draws a row only when the lose condition is LoseMoves; it edits RemainingMoves directly and
    /// removal stops at 0.
    /// </summary>
    public void DrawMoves()
    {
        LoseMoves condition = Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves;
        if (condition != null)
        {
            GUILayout.BeginHorizontal();
            GUI.color = Color.black;
            GUILayout.Label("Moves: " + condition.RemainingMoves);
            if (GUILayout.Button(("Add Move")))
            {
                condition.RemainingMoves++;
            }
            if (GUILayout.Button(("Remove Move")) && condition.RemainingMoves > 0)
            {
                condition.RemainingMoves--;
            }
            GUI.color = Color.white;
            GUILayout.EndHorizontal();
        }
    }

    void SetSoftCoins()
    {
        GUI.color = Color.yellow;
        GUILayout.BeginHorizontal();
        GUILayout.Label("MemoryDiscs ".ToUpper(), GUILayout.MinHeight(minHeight));
        GUI.color = Color.white;
        // TryParse assigns the field even on failure, setting it to 0, and the && skips the Set
        // button while the text is not an integer; typing letters shows 0 on the next pass.
        if (int.TryParse(GUILayout.TextField(softCoins.ToString(), GUILayout.MinHeight(minHeight)), out softCoins) &&
            GUILayout.Button(("Set").ToUpper() + " " + softCoins, GUILayout.MinHeight(minHeight)))
        {
            // After the value is written, subscribers of OnSoftCoinsValueChanged are notified; the
            // null check covers the case with no subscribers.
            Singleton<DordaTo>.Instance.currencyController.SetSoftCoins(softCoins);
            if (OnSoftCoinsValueChanged != null)
                OnSoftCoinsValueChanged();
        }
        GUILayout.EndHorizontal();
        GUI.color = Color.white;
    }

    /// <summary>
    /// Same flow as SetSoftCoins, writing hard coins and raising OnHardCoinsValueChanged.
    /// </summary>
    void SetHardCoins()
    {
        GUI.color = Color.yellow;
        GUILayout.BeginHorizontal();
        GUILayout.Label("Gems ".ToUpper(), GUILayout.MinHeight(minHeight));
        GUI.color = Color.white;
        if (int.TryParse(GUILayout.TextField(hardCoins.ToString(), GUILayout.MinHeight(minHeight)), out hardCoins) &&
            GUILayout.Button(("Set").ToUpper() + " " + hardCoins, GUILayout.MinHeight(minHeight)))
        {
            Singleton<DordaTo>.Instance.currencyController.SetHardCoins(hardCoins);
            if (OnHardCoinsValueChanged != null)
                OnHardCoinsValueChanged();
        }
        GUILayout.EndHorizontal();
        GUI.color = Color.white;
    }

    void UnlockAll()
    {
        GUI.color = Color.yellow;
        if (GUILayout.Button(("Unlock All").ToUpper(), GUILayout.MinHeight(minHeight)))
        {
            // Unlocks up to whichever is smaller, map node count or core level count: 20 nodes and
            // 18 levels give 18, recording levels 0 to 16.
            int levelNumber = MapFSM.Instance.pathDrawer.GetNodesCount() ;
            levelNumber = Mathf.Min(levelNumber, LevelDataController.GetCoreLevelsCount(DordaTo.Instance.gameLevels, MapFSM.Instance.pathDrawer.name));
            AddLevelsToProgression(levelNumber);
            StartCoroutine(ClearPath());
            UnlockPowerUpsForLevel(levelNumber);
        }
        GUI.color = Color.white;
    }

    void UnlockUntil()
    {
        GUILayout.BeginHorizontal();
        GUI.color = Color.black;
        GUILayout.Label(("Unlock until").ToUpper(), GUILayout.MinHeight(minHeight));
        GUI.color = Color.white;
        levelToUnlock = GUILayout.TextField(levelToUnlock, GUILayout.MinHeight(minHeight));
        GUI.color = Color.yellow;
        if (GUILayout.Button(("Unlock").ToUpper(), GUILayout.MinHeight(minHeight)))
        {
            int levelNumber = 0;
            if (int.TryParse(levelToUnlock, out levelNumber))
            {
                // Entered numbers are map-relative: with nodeNumberToStart 10, typing 15 passes 5,
                // which records chapter levels 0 to 3.
                levelNumber -= MapFSM.Instance.pathDrawer.nodeNumberToStart;
                AddLevelsToProgression(levelNumber);
                StartCoroutine(ClearPath());
                UnlockPowerUpsForLevel(levelNumber);
            }
        }
        GUI.color = Color.white;
        GUILayout.EndHorizontal();
    }

    void ForceDifficulty()
    {
        GUILayout.BeginHorizontal();
        GUI.color = Color.black;
        GUILayout.Label(("Force difficulty").ToUpper(), GUILayout.MinHeight(minHeight));
        GUI.color = Color.yellow;
        forceDifficulty = GUILayout.Toolbar(forceDifficulty, toolbarDifficulty, GUILayout.MinHeight(minHeight));
        GUI.color = Color.white;
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Rebuilds a chapter's core progression so levels before levelNumber count as done, grants the
    /// coins those levels would reward and saves.
    /// </summary>
    private void AddLevelsToProgression(int levelNumber, string chapter = "")
    {

        // An empty chapter means the chapter of the current map's path drawer.
        if (chapter == string.Empty)
        {
            chapter = MapFSM.Instance.pathDrawer.name;
        }
        // Progress and keys are cleared first, so a smaller number rolls progression back instead
        // of merging with it.
        DordaTo.Instance.memoryCard.progression.ClearAllLevels(chapter, "coreMemories");
        DordaTo.Instance.itemController.ClearKeys(chapter);
        // A value of 1 leaves only the first level open and records nothing. Values below 1 take
        // the else branch, run no loop, add zero coins and save.
        if (levelNumber == 1)
        {
            DordaTo.Instance.SaveGame();
        }
        else
        {
            Level level;
            // Level numbers are 1-based and progression indices 0-based: levelNumber 4 records
            // indices 0, 1 and 2.
            int levelsDone = levelNumber - 1;
            int softCoinCount = 0;
            int hardCoinCount = 0;
            // Every recorded level gets the fixed score 10000 and 1 star, or 2 stars when
            // isOnlyOneTier is set.
            int stars = 1;
            int scoreTest = 10000;
            
            for (int i = 0; i < levelsDone; i++)
            {
                stars = 1;
                level = LevelDataController.GetCoreMemory(DordaTo.Instance.gameLevels, chapter, i);
                // Coins are summed from each level's tier1 rewards named MemoryDiscs and Gems; a
                // missing reward adds nothing.
                ObnoNex.RewardsSystem.Reward reward = LevelDataController.GetReward(level.tier1, "MemoryDiscs");
                if (reward != null)
                {
                    softCoinCount += reward.quantity;
                }

                reward = LevelDataController.GetReward(level.tier1, "Gems");
                if (reward != null)
                {
                    hardCoinCount += reward.quantity;
                }
                
                if (level.isOnlyOneTier)
                {
                    stars = 2;
                }
                
                // A blocked level subtracts its quantityKey from the soft coin total and adds one
                // key: 300 discs earned with one blocked level costing 100 gives 200.
                if (level.isBlocked)
                {
                    softCoinCount -= level.quantityKey;
                    DordaTo.Instance.itemController.AddKey(chapter);
                }

                Singleton<DordaTo>.Instance.memoryCard.progression.AddOrUpdateProgression(chapter, "coreMemories", i, stars,
                    scoreTest);
            }

            // Currency is incremented rather than set, so it adds to the balance already held.
            Singleton<DordaTo>.Instance.currencyController.IncrementHardCoins(hardCoinCount);
            Singleton<DordaTo>.Instance.currencyController.IncrementSoftCoins(softCoinCount);
            Singleton<DordaTo>.Instance.SaveGame();
        }
    }

    /// <summary>
    /// Grants each listed power-up whose unlockLevel is at most levelNumber and which is not owned
    /// yet, giving 3 uses of it.
    /// </summary>
    void UnlockPowerUpsForLevel(int levelNumber)
    {
        PowerUps powerUps = Singleton<DordaTo>.Instance.memoryCard.items.powerUps;
        foreach (PowerUpsUnlockInfo info in powerUpsUnlockData)
        {
            if (info.unlockLevel <= levelNumber)
            {
                if (!powerUps.ExistsPowerUp(info.powerUpKey))
                {
                    powerUps.AddPowerUp(info.powerUpKey);
                    powerUps.IncrementPowerUp(info.powerUpKey, 3);

                    // Saves after each newly added power-up and refreshes the power-up UI only
                    // when an SWGame instance is valid.
                    Singleton<DordaTo>.Instance.SaveGame();
                    if (Singleton<SWGame>.IsInstanceValid)
                    {
                        Singleton<SWGame>.Instance.UI.CheckPowerUpStatus();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces the map's level buttons after progression changes and then reruns the map missions
    /// process.
    /// </summary>
    IEnumerator ClearPath()
    {
        AbstractLevelButton[] buttons = FindObjectsOfType<AbstractLevelButton>();
		
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].transform.localScale = new Vector3(4,4,4);
            Destroy(buttons[i].transform.GetChild(0).gameObject);
            Destroy(buttons[i]);
        }

        MapFSM.Instance.pathDrawer.clearNodes();
        // Destroy takes effect at the end of the frame, so waiting lets the old buttons go before
        // CheckPaths runs; the search after it returns the buttons that exist then, which are
        // flagged isInitialized.
        yield return new WaitForSeconds(0.1F);
        MapFSM.Instance.pathDrawer.CheckPaths(true, false);
        
        buttons = FindObjectsOfType<AbstractLevelButton>();
		
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].isInitialized = true;
        }

        Singleton<DordaTo>.Instance.missionsManager.ExecuteMapMissionsProcess(true);
    }

    /// <summary>
    /// The in-match area shows hard coins, lives, moves and power-up controls.
    /// </summary>
    void DrawGameArea()
    {

        GUILayout.BeginArea(
            new Rect(
                widthStartAt,
                heightStartAt,
                sizeWidth,
                sizeHeight
            ), $"Game Cheats", areaStyle
        );
		
        DrawExitButton();
        GUILayout.Space(20);
        SetHardCoins();
        DrawLifes();
        DrawMoves();
        GUILayout.Space(20);
        UnlockGameCheats();
        Space();
        UnlockPowerUps();
        InfinitePowerUps();

        GUILayout.EndArea();
    }

    /// <summary>
    /// Flips the enabled state of the game's own cheat component.
    /// </summary>
    void UnlockGameCheats()
    {
        if (GUILayout.Button(("Game Cheats On/Off").ToUpper(), GUILayout.MinHeight(minHeight)))
        {
            Singleton<SWGame>.Instance.gameCheatController.enabled = !Singleton<SWGame>.Instance.gameCheatController.enabled;
        }
    }
    /// <summary>
    /// Adds every power-up name from the item controller and grants 3 uses of each without checking
    /// ownership, then saves once and refreshes the power-up UI.
    /// </summary>
    void UnlockPowerUps()
    {
        if (GUILayout.Button(("Unlock Power Ups").ToUpper(), GUILayout.MinHeight(minHeight)))
        {
            string[] powerUpNames = DordaTo.Instance.itemController.GetAllPowerUpsNames();
            foreach(string powerUpName in powerUpNames)
            {
                DordaTo.Instance.memoryCard.items.powerUps.AddPowerUp(powerUpName);
                DordaTo.Instance.memoryCard.items.powerUps.IncrementPowerUp(powerUpName, 3);
            }
            DordaTo.Instance.SaveGame();
            SWGame.Instance.UI.CheckPowerUpStatus();
        }
    }
    /// <summary>
    /// Row with a two-state toolbar whose selected index is stored in infinitePowerUps.
    /// </summary>
    void InfinitePowerUps()
    {
        GUILayout.BeginHorizontal();
        GUI.color = Color.black;
        GUILayout.Label(("Infinite PowerUps").ToUpper(), GUILayout.MinHeight(minHeight));
        GUI.color = Color.yellow;
        infinitePowerUps = GUILayout.Toolbar(infinitePowerUps, toolbarPowerUps, GUILayout.MinHeight(minHeight));
        GUI.color = Color.white;
        GUILayout.EndHorizontal();
    }
    /// <summary>
    /// Buttons that toggle named scene objects on and off. GameObject.Find only returns active
    /// objects, so caching the reference on first click lets later clicks reactivate an object; a
    /// name that is not found leaves the button with no effect.
    /// </summary>
    void Performance()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button(("Background"), GUILayout.MinHeight(minHeight)))
        {
            if (backgroundCamera == null)
            {
                backgroundCamera = GameObject.Find("Background Camera");
            }

            if (backgroundCamera != null)
            {
                backgroundCamera.SetActive(!backgroundCamera.activeSelf);
            }

        }
        if (GUILayout.Button(("3DWorld"), GUILayout.MinHeight(minHeight)))
        {
            if (world3d == null)
            {
                world3d = GameObject.Find("3D World");
            }

            if (world3d != null)
            {
                world3d.SetActive(!world3d.activeSelf);
            }

        }
        if (GUILayout.Button(("WorldRepre"), GUILayout.MinHeight(minHeight)))
        {
            if (worldRepresentation == null)
            {
                worldRepresentation = GameObject.Find("_WorldRepresentation");
            }

            if (worldRepresentation != null)
            {
                worldRepresentation.SetActive(!worldRepresentation.activeSelf);
            }

        }

        if (GUILayout.Button(("MainCanvas"), GUILayout.MinHeight(minHeight)))
        {
            if (mainCanvas == null)
            {
                mainCanvas = GameObject.Find("MainCanvas");
            }

            if (mainCanvas != null)
            {
                mainCanvas.SetActive(!mainCanvas.activeSelf);
            }
        }

        if (GUILayout.Button(("UpperCanvas"), GUILayout.MinHeight(minHeight)))
        {
            if (upperCanvas == null)
            {
                upperCanvas = GameObject.Find("UpperCanvas");
            }

            if (upperCanvas != null)
            {
                upperCanvas.SetActive(!upperCanvas.activeSelf);
            }
        }


        if (GUILayout.Button(("boardCameras"), GUILayout.MinHeight(minHeight)))
        {
            if (boardCameras == null)
            {
                boardCameras = GameObject.Find("Board Cameras");
            }

            if (boardCameras != null)
            {
                boardCameras.SetActive(!boardCameras.activeSelf);
            }

        }

        if (GUILayout.Button(("windowManager"), GUILayout.MinHeight(minHeight)))
        {
            if (windowManager == null)
            {
                windowManager = GameObject.Find("WindowManager");
            }

            if (windowManager != null)
            {
                windowManager.SetActive(!windowManager.activeSelf);
            }

        }

        if (GUILayout.Button(("RenderCamera"), GUILayout.MinHeight(minHeight)))
        {
            if (renderCamera == null)
            {
                renderCamera = GameObject.Find("Render Camera");
            }

            if (renderCamera != null)
            {
                renderCamera.SetActive(!renderCamera.activeSelf);
            }

        }

        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();


        if (GUILayout.Button(("Light"), GUILayout.MinHeight(minHeight)))
        {
            if (light == null)
            {
                light = GameObject.Find("Directional light");
            }

            if (light != null)
            {
                light.SetActive(!light.activeSelf);
            }

        }
        if (GUILayout.Button(("Bb8"), GUILayout.MinHeight(minHeight)))
        {
            if (bb8 == null)
            {
                bb8 = GameObject.Find("BB8_Geo");
            }

            if (bb8 != null)
            {
                bb8.SetActive(!bb8.activeSelf);
            }

        }

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Draws a thin horizontal divider, a 1 pixel box with 8 pixels of space above and below, and
    /// resets GUI.color first.
    /// </summary>
    void Space()
    {
        GUI.color = Color.white;
        GUILayout.Space(8);
        GUILayout.Box(string.Empty, GUILayout.ExpandWidth(true), GUILayout.Height(1));
        GUILayout.Space(8);
    }
    
    /// <summary>
    /// Stores the scene name for OnGUI's main scene check; the load mode is not used.
    /// </summary>
    void SceneManager_sceneLoaded(Scene scene, LoadSceneMode arg1)
    {
        currentLoadedScene = scene.name;
    }

}
