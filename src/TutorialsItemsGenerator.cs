using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Core.Json.Levels;

/// <summary>
/// Loads tutorial item prefabs for the scene, map chapter or level just entered and instantiates
/// each one not yet executed or already present.
/// </summary>
public class TutorialsItemsGenerator : MonoBehaviour
{
    #region Constants
    private const string TUTORIALS_ITEMS_ASSET_BUNDLE = "tutorials";
    #endregion
    #region Private fields
    private bool active = false;
    private TutorialsManager tutorialsManager;
    #endregion

    #region Private behaviours
    /// <summary>
    /// Subscribes in Awake so events raised before InitComponent are still received; they are
    /// ignored while active is false.
    /// </summary>
    void Awake()
    {
        Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
        SceneManager.sceneLoaded += HandleSceneLoaded;
        DroidBayFSM.OnStartLoadingPlanet += HandleOnStartLoadingPlanet;
        tutorialsManager = GetComponent<TutorialsManager>();
    }

    /// <summary>
    /// Unsubscribes from static events so a destroyed generator is not kept alive or called back.
    /// </summary>
    void OnDestroy()
    {
        Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
        SceneManager.sceneLoaded -= HandleSceneLoaded;
        DroidBayFSM.OnStartLoadingPlanet -= HandleOnStartLoadingPlanet;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Inits the component.
    /// </summary>
    public void InitComponent()
    {
        active = true;
    }

    /// <summary>
    /// Activates the tutorial generator.
    /// </summary>
    public void Activate()
    {
        active = true;
    }

    /// <summary>
    /// Deactivates the tutorial generator.
    /// </summary>
    public void Deactivate()
    {
        active = false;
    }
    #endregion

    #region Private methods

    #region Scene management
    private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        StartCoroutine(ManageSceneGeneration(scene));
    }

    private void HandleOnStartLoadingPlanet(string planet)
    {
        StartCoroutine(ManageMapGeneration(planet));
    }

    /// <summary>
    /// Waits until the end of the frame so scene objects and the configuration have finished their
    /// own setup before the active check runs.
    /// </summary>
    private IEnumerator ManageSceneGeneration(Scene scene)
    {
        yield return new WaitForEndOfFrame();

        /* Generator is not active, do not generate this items */
        if (!active)
            yield break;

        /* SWManger not ready */
        if (!Singleton<DordaTo>.IsInstanceValid || Singleton<DordaTo>.Instance.configuration == null || Singleton<DordaTo>.Instance.configuration.tutorials == null)
            yield break;

        /* Get scene */
        string sceneName = scene.name;

        /* Get prefab names */
        List<string> prefabNames = Singleton<DordaTo>.Instance.configuration.tutorials.GetTutorialsForScene(sceneName);

        /* This scene has no tutorial items to generate */
        if (prefabNames == null)
            yield break;

        /* Load tutorial items */
        LoadTutorialItems(sceneName, prefabNames);
    }

    /// <summary>
    /// Runs on the chapter name passed by the planet loading event, which is also used as the
    /// bundle folder.
    /// </summary>
    private IEnumerator ManageMapGeneration(string planet)
    {
        yield return new WaitForEndOfFrame();

        /* Generator is not active, do not generate this items */
        if (!active)
            yield break;

        /* BlackBoard not ready */
        if (!Singleton<BlackBoard>.IsInstanceValid)
            yield break;

        /* Get prefab names */
        List<string> prefabNames = LevelDataController.GetMapTutorialNamesInChapter(Singleton<DordaTo>.Instance.gameLevels, planet);

        /* This scene has no tutorial items to generate */
        if (prefabNames == null)
            yield break;

        /* Load tutorial items */
        LoadTutorialItems(planet, prefabNames);
    }
    #endregion

    #region Level management
    private void HandleOnLevelLoaded()
    {
        // The level number is passed as is; ManageLevelGeneration subtracts one to get a zero
        // based index, so level 1 reads entry 0. The progression name is not used for the lookup.
        ManageLevelGeneration(Singleton<BlackBoard>.Instance.chapterName, "coreMemories", Singleton<BlackBoard>.Instance.LevelNumber, (int)Singleton<BlackBoard>.Instance.Difficulty);
    }

    /// <summary>
    /// Runs synchronously, unlike the scene and map paths, so items are requested in the same frame
    /// the level loads.
    /// </summary>
    private void ManageLevelGeneration(string chapterName, string progressionName, int levelNumber, int difficulty)
    {
        /* Generator is not active, do not generate this items */
        if (!active)
            return;
        
        /* Sw Manager not ready */
        if (!Singleton<DordaTo>.IsInstanceValid)
            return;

        /* Get prefab names */
        List<string> prefabNames = LevelDataController.GetTutorialNamesInLevel(Singleton<DordaTo>.Instance.gameLevels, chapterName, levelNumber - 1, difficulty);

        /* This level has no tutorial items to generate */
        if (prefabNames == null)
            return;

        /* Load tutorial items */
        LoadTutorialItems(chapterName, prefabNames);
    }

    private bool ThereIsAnyTutorialItemInScene() 
    {
        AbstractTutorialItem tutorialItemInScene = FindObjectOfType<AbstractTutorialItem>();
        return tutorialItemInScene != null;
    }
    #endregion

    #region Tutorial item generation methods
    private void GenerateTutorialItems(List<AbstractTutorialItem> tutorialItems)
    {
        if (tutorialItems == null)
            return;

        for (int i = 0; i < tutorialItems.Count; i++)
            GenerateTutorialItem(tutorialItems[i]);

    }

    /// <summary>
    /// Skips items already executed or already instantiated, so loading the same prefab twice does
    /// not duplicate it.
    /// </summary>
    private void GenerateTutorialItem(AbstractTutorialItem item)
    {
        /* Prefab item is null */
        if (item == null)
            return;

        /* Tutorial item has already been executed */
        if (GetExecuted(item))
            return;

        /* TutorialsManager is null */
        if (tutorialsManager == null)
            return;

        /* Tutorial item has already ben generated */
        if (tutorialsManager.HasItemGameObject(item.gameObject))
            return;
        /* Generate instance of tutorial item */
        Instantiate(item.gameObject);
    }
    #endregion

    /// <summary>
    /// A non empty group id decides on its own; the item id and object name are only checked when
    /// there is no group.
    /// </summary>
    private bool GetExecuted(AbstractTutorialItem item)
    {
        /* The prefab has not been provided */
        if (item == null)
            return false;

        /* TutorialManager is not initialized */
        if (tutorialsManager == null)
            return false;

        /* If exist group id we check this condition */
        if (!string.IsNullOrEmpty(item.groupId))
            return tutorialsManager.HasBeenExecutedTutorialGroup(item.groupId.ToString());

        /* Only by name or id */
        return tutorialsManager.HasBeenExecutedTutorialItem(item.ItemId) || tutorialsManager.HasBeenExecutedTutorialItem(item.gameObject.name);
    }

    /// <summary>
    /// Each non empty name starts its own coroutine, so items may be instantiated in any order as
    /// their loads finish. A null folder or name list returns without loading anything.
    /// </summary>
    private void LoadTutorialItems(string folder, List<string> prefabNames)
    {
        if (string.IsNullOrEmpty(folder))
            return;

        for (int i = 0; i < prefabNames.Count; i++)
        {
            string prefabName = prefabNames[i];

            /* If the name is empty */
            if (string.IsNullOrEmpty(prefabName))
                continue;

            /* Create bundle name */
            string bundle = GetBundle(folder);

            StartCoroutine(LoadTutorialItemFromAssetBundle(bundle, prefabName));
        }
    }
    #endregion

    #region Utils method
    /// <summary>
    /// Removes all whitespace and lowercases, e.g. "Chapter One" becomes "tutorials/chapterone".
    /// </summary>
    private string GetBundle(string folder)
    {
        string cleanFolder = Regex.Replace(folder, @"\s+", string.Empty).Trim().ToLower();
        return string.Format("{0}/{1}", TUTORIALS_ITEMS_ASSET_BUNDLE, cleanFolder);
    }
    #endregion

    #region Asset bundle loading methods
    /// <summary>
    /// Excluded bundles are read from Resources by item name only; others wait for the manifest
    /// unless bundles are simulated in the editor.
    /// </summary>
    private IEnumerator LoadTutorialItemFromAssetBundle(string bundle, string itemName)
    {
        GameObject prefab = null;
        if (Singleton<DordaTo>.Instance.configuration.assetBundles.IsTutorialExcluded(bundle))
        {
            prefab = Resources.Load(itemName) as GameObject;
        }
        else
        {
            while (!Singleton<GalsaTec>.Instance.ManifestDownloaded && !GalsaTec.SimulateAssetBundleInEditor)
            {
                yield return new WaitForSeconds(0.1f);
            }

            /* Restart checks synchronously */
            if (Singleton<BlackBoard>.Instance.isRestart)
            {
                prefab = Singleton<GalsaTec>.Instance.LoadAsset<GameObject>(bundle, itemName, null);
            }
            else
            {
                yield return Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, itemName, (obj) => prefab = obj);
            }
        }
        

        /* This should not happen */
        if (prefab == null)
            yield break;

        /* Try to get tutorial item component */
        AbstractTutorialItem tutorialItem = prefab.GetComponent<AbstractTutorialItem>();

        /* This should not happen */
        if (tutorialItem == null)
            yield break;

        /* Generate tutorial item */
        GenerateTutorialItem(tutorialItem);
    }
    #endregion
}
