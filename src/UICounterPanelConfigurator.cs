using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ObnoNex.Game.WorldRepresentation.Layout;
using ObnoNex.UI;
using System;
using UnityEngine;


/// <summary>
/// It contains the implementation of an UI panel for the visualization of an in-game goal.
/// Most parameters are configurable inside the prefab <see cref="UICounterPanel"/>.
/// </summary>
public class UICounterPanelConfigurator : MonoBehaviour
{
    /// <summary>
    /// It's the main component of the UI Goal.
    /// </summary>
    public UICounterPanel uiCounterPanel
    {
        get;
        set;
    }

    /// <summary>
    /// It's the data for initializing the UI Goal.
    /// </summary>
    public UICounterPanelData uiCounterPanelData;

    /// <summary>
    /// It's the event whenever the UI Goal has been inserted in the view.
    /// Useful for trigering an animation or a reveal moment for the Goal while
    /// seeing it's icon in the Controller.
    /// </summary>
    public static event Action<GameObject, UICounterPanel> OnUICounterPanelCreated;

    /// <summary>
    /// It's for avoiding instance the UI Goals in level were there can't be one.
    /// </summary>
    [Space(5)]
    public bool disabledUiCounterPanel;

    private bool isUiLoaded;
    private bool isBaseLayoutLoaded;
    private bool isInitialized;

    private AbstractActionController actionController;

    /// <summary>
    /// Also called from InitComponent at runtime, not only by the editor. It copies the
    /// controller's tile pair and thumbnail into the data.
    /// </summary>
    private void Reset()
    {
        DestroyTilesPair pair = null;

        AbstractActionController actionController = GetComponent<AbstractActionController>();

        if (actionController != null)
        {
            pair = actionController.GetTilePairIfExists();
            if (pair != null)
            {
                uiCounterPanelData.gemIcon = pair.specificTileThumbnail;
                uiCounterPanelData.tilePair = pair;
            }
        }
    }

    /// <summary>
    /// It creates the UI Goal if it's not disabled.
    /// </summary>
    private void Awake()
    {
        // Disabled panels never subscribe, so no counter is ever created for them.
        if (disabledUiCounterPanel)
            return;

        isUiLoaded = false;
        isBaseLayoutLoaded = false;
        isInitialized = false;

        actionController = GetComponent<AbstractActionController>();

        // The turn goal is taken from the controller and overrides whatever is set in the
        // serialized data.
        if (actionController is TurnActionController)
        {
            uiCounterPanelData.isTurnPanel = true;
            uiCounterPanelData.turnsToAct = (actionController as TurnActionController).doActionAfterTurns;
        }

        // Creation needs three conditions: the UI is ready, the layout is loaded, and
        // InitComponent has been called. Whichever of these happens last creates the panel.
        GameUiController.OnSWUiInitialized += HandleOnSWUiInitialized;
        BaseLayout.OnLayoutLoaded += HandleOnLayoutLoaded;
    }

    /// <summary>
    /// It inits the component so it can use all needed data from the starting point of the level.
    /// </summary>
    public void InitComponent()
    {
        if (disabledUiCounterPanel)
            return;

        Reset();

        isInitialized = true;

        if (isUiLoaded && isBaseLayoutLoaded && isInitialized)
        {
            LaunchUICounterPanelCreated();
        }
    }

    /// <summary>
    /// It changes the current number of destroyed tiles that counts towards the goal.
    /// </summary>
    /// <param name="destroyTilesNumber"></param>
    public void SetCurrentDestroyTiles(int destroyTilesNumber)
    {
        if (uiCounterPanel == null)
            return;

        uiCounterPanel.SetCurrentDestroyTiles(destroyTilesNumber);
    }

    /// <summary>
    /// It changes the number of turns.
    /// </summary>
    /// <param name="turnsNumber"></param>
    public void SetCurrentTurns(int turnsNumber)
    {
        if (uiCounterPanel == null)
            return;

        uiCounterPanel.SetCurrentTurns(turnsNumber);
    }

    /// <summary>
    /// It gets the current number of turns, or -1 if there's no panel.
    /// </summary>
    /// <returns></returns>
    public int GetCurrentTurns()
    {
        // Returns -1 before the panel exists; callers must treat it as "no panel".
        if (uiCounterPanel == null)
            return -1;

        return uiCounterPanel.GetCurrentTurns();
    }

    private void OnDestroy()
    {
        GameUiController.OnSWUiInitialized -= HandleOnSWUiInitialized;
        BaseLayout.OnLayoutLoaded -= HandleOnLayoutLoaded;
    }

    private void HandleOnSWUiInitialized()
    {
        isUiLoaded = true;

        if (isUiLoaded && isBaseLayoutLoaded && isInitialized)
        {
            LaunchUICounterPanelCreated();
        }

        // One-shot handler: it removes itself after the first call.
        GameUiController.OnSWUiInitialized -= HandleOnSWUiInitialized;
    }

    private void HandleOnLayoutLoaded(Camera obj)
    {
        isBaseLayoutLoaded = true;

        if (isUiLoaded && isBaseLayoutLoaded && isInitialized)
        {
            LaunchUICounterPanelCreated();
        }

        BaseLayout.OnLayoutLoaded -= HandleOnLayoutLoaded;
    }

    /// <summary>
    /// It creates the UI object for the goal and updates the UI.
    /// </summary>
    private void LaunchUICounterPanelCreated()
    {
        // Three paths call this, and each one is reached only once, after all flags are true, so
        // only one panel is created.
        uiCounterPanel = Singleton<SWGame>.Instance.UI.InstantiateUICounterPanel(uiCounterPanelData);

        if (OnUICounterPanelCreated != null)
        {
            OnUICounterPanelCreated(gameObject, uiCounterPanel);
        }
    }
}
