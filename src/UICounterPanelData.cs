using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;

/// <summary>
/// Class with raw data for bootstrapping objects and events referring to a specific UI Counter Panel.
/// </summary>
[System.Serializable]
public class UICounterPanelData
{
    /// <summary>
    /// The sprite of the sender action or animator that teleports fake tiles that count destroyed state (ex. Monster Action teleports bombs).
    /// </summary>
    public Sprite characterIcon;

    /// <summary>
    /// The thumbnail of the tile to be destroyed (so the tiles teleported are changed to hold this tile's appearance.) Used for destroy tile goals.
    /// </summary>
    public Sprite gemIcon;

    /// <summary>
    /// It's the conversion of a goal tile that can be by color or by tile value.
    /// </summary>
    public DestroyTilesPair tilePair;

    /// <summary>
    /// It's true if the UI Goal uses background ("with bar").
    /// </summary>
    public bool usesBar;

    /// <summary>
    /// It's true if the UI Goal uses text ("with bar").
    /// </summary>
    public bool usesText;

    /// <summary>
    /// It's a prefab of a particle effect that plays when the goal is updated(number of tiles destroyed is changed).
    /// </summary>
    public GameObject goalUpdatedParticlesPrefab;

    /// <summary>
    /// It's true if it's an update decrementing the count.
    /// </summary>
    public bool isDecrementing;

    /// <summary>
    /// It's true if the UI Counter uses the anchor of the UI Logic to put itself. (For use in multiple UI Counters.)
    /// </summary>
    public bool usesUIAnchors;

    /// <summary>
    /// It's the position on the UI for the goal to place in.
    /// </summary>
    public Transform panelUiTransform;

    /// <summary>
    /// It's the reference of the type of camera origin to convert to UI coords.
    /// The UI Goal operates mainly in the UI.
    /// For instance, it may use <see cref="OriginCamera.LayoutCamera"/> to convert from 3D space,
    /// or it may use <see cref="OriginCamera.UICamera"/> to convert already from UI space.
    /// </summary>
    public UICounterPanelData.OriginCamera originCamera;

    /// <summary>
    /// It's the moment in the game logic that the Outcome Goal appears.
    /// </summary>
    public ActionMoments stageToAppear;

    /// <summary>
    /// It's the way the Outcome Goal goes away during exit.
    /// </summary>
    public UICounterPanelExitMode exitMode;

    /// <summary>
    /// It's the scale for the effect (the fake tiles) is visualized.
    /// </summary>
    public float scaleModifier = 1;

    /// <summary>
    /// It's the time the UI Counter takes do either colorize or decolorize(whitenize) depending on the mode it exits.
    /// </summary>
    public float tintOrFadeTime = 0.5f;

    /// <summary>
    /// It's if the UI Counter follows a world space object. (For use in multiple UI Counters.)
    /// </summary>
    public bool UICounterFollowsTransform;

    /// <summary>
    /// It's the world space object to follow. (For use in multiple UI Counters.)
    /// </summary>
    public Transform trasnformToFollow;

    /// <summary>
    /// It means that it counts turns instead of destroyed tiles.
    /// </summary>
    [HideInInspector]
    public bool isTurnPanel;

    /// <summary>
    /// It's the number of turns to count per goal.
    /// </summary>
    public int turnsToAct;

    /// <summary>
    /// If it's a Counter UI Goal that is representing a Counter UI Panel ("big tile").
    /// </summary>
    public bool isRepresentingPanel;

    /// <summary>
    /// The camera used to convert from 3D space coords IN THE GAMEPLAY. (Not in charge of Layout rendering inside the UI.)
    /// </summary>
    public enum OriginCamera
    {
        LayoutCamera,
        BoardCamera,
        UICamera
    }

    public UICounterPanelData()
    {
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="data"></param>
    public UICounterPanelData(UICounterPanelData data)
    {
        this.characterIcon = data.characterIcon;
        this.gemIcon = data.gemIcon;
        this.tilePair = data.tilePair;
        this.usesBar = data.usesBar;
        this.usesText = data.usesText;
        this.goalUpdatedParticlesPrefab = data.goalUpdatedParticlesPrefab;
        this.isDecrementing = data.isDecrementing;
        this.usesUIAnchors = data.usesUIAnchors;
        this.panelUiTransform = data.panelUiTransform;
        this.scaleModifier = data.scaleModifier;
        this.originCamera = data.originCamera;
        this.stageToAppear = data.stageToAppear;
        this.exitMode = data.exitMode;
        this.tintOrFadeTime = data.tintOrFadeTime;

        this.UICounterFollowsTransform = data.UICounterFollowsTransform;
        this.trasnformToFollow = data.trasnformToFollow;

        this.isTurnPanel = data.isTurnPanel;
        this.turnsToAct = data.turnsToAct;

        this.isRepresentingPanel = data.isRepresentingPanel;
    }
}
