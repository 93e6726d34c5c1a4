/*
 * Holds the enums shared across the game: tile movement and matching on the board, level win
 * conditions, map flow steps, navigation and input locking, UI animation phases, tutorials,
 * notifications and tile-sprite flags. Most number their members from 0 with no gaps; a few start
 * at 1 or skip values, and one is a bit-flag set. Each member's number is written out, so
 * renumbering one changes the meaning of any integer already stored for it.
 */
using System;

public enum AddressCheckMode
{
    URL = 0,
    IP = 1,
}

public enum CloseEvent
{
    ANIMATION_ENDED = 0,
    EXIT = 1,
}

public enum ColorSelectionMethod
{
    ColorBased = 0,
    Generic = 1,
}

public enum Direction
{
    Horizontal = 0,
    Vertical = 1,
    Cross = 2,
}

/// <summary>
/// None takes 0, so a default-initialised value means no move; the four directions then run
/// clockwise from Up.
/// </summary>
public enum DirectionToMoveTile
{
    None = 0,
    Up = 1,
    Right = 2,
    Down = 3,
    Left = 4,
}

public enum FillType
{
    PERCENTAGE = 0,
    COLLECT_TILE = 1,
}

public enum FlowActionType
{
    NONE = 0,
    LASTPLAYEDLEVELBUTTON = 1,
    SHOW_REWARDS = 2,
    SHOW_RATE = 3,
    UNLOCKNEXTLEVELBUTTON = 4,
    ANIMATEPATHDRAWER = 5,
    MOVEMAP = 6,
    MAPANIMATION = 7,
    SHOWMISSIONS = 8,
    SHOWCOMINGSOON = 9,
    SHOWNEXTPLANET = 10,
    SHOWNEXTLEVEINFO = 11,
    ENDPOINT = 12,
}

/// <summary>
/// Opposite directions differ by 2: RightToLeft 0 pairs with LeftToRight 2, and TopToBot 1 pairs
/// with BotToTop 3.
/// </summary>
public enum FromToDirection
{
    RightToLeft = 0,
    TopToBot = 1,
    LeftToRight = 2,
    BotToTop = 3,
}

/// <summary>
/// None sits last at 6 rather than at 0, so a default-initialised field reads as Entry, not None.
/// </summary>
[Serializable]
public enum GUIAnimationContext
{
    Entry = 0,
    Loop = 1,
    Exit = 2,
    EntryReturning = 3,
    ExitReturning = 4,
    Alert = 5,
    None = 6,
}

/// <summary>
/// Count is not a colour but the number of colours (seven, valued 0 to 6), so a loop from 0 to
/// below Count visits each one.
/// </summary>
public enum GenericColorType
{
    GenericColor1 = 0,
    GenericColor2 = 1,
    GenericColor3 = 2,
    GenericColor4 = 3,
    GenericColor5 = 4,
    GenericColor6 = 5,
    GenericColor7 = 6,
    Count = 7,
}

public enum InitLauncherType
{
    LEVEL_LOADED = 0,
    BOARD_SHOW = 1,
    START_GAME = 2,
    OBJECTIVE_PANEL = 3,
    AWAKE = 4,
}

/// <summary>
/// Has no neutral member, so the default value 0 means WindowManagerAnimating.
/// </summary>
public enum InputManagerLockContext
{
    WindowManagerAnimating = 0,
    DroidBayMainAnimatingTop = 1,
    CheckingInternet = 2,
    Purchasing = 3,
    MapFlowAction = 4,
}

public enum KindOfMatch
{
    Normal = 0,
    Directional = 1,
    Bomb = 2,
}

public enum LevelCompletedWinCondType
{
    NONE = 0,
    SCORE = 1,
    VERSUS = 2,
    COLLECT = 3,
    DESTROY = 4,
    DROP = 5,
    ILLUMINABLE = 6,
    SEQUENCE = 7,
}

public enum LoadErrorType
{
    NONE = 0,
    SERVICE_NOT_AVALIABLE = 1,
    FILE_NOT_FOUND = 3,
    WRONG_FORMAT = 5,
    UNKNOWN = 5,
}

public enum LocalNotificationsIds
{
    Lives_fulfilled = 1,
    Live_unlock_gate = 2,
    Scheduled_temporized = 3,
}

public enum MissionPopupEntryAnimationEvent
{
    NONE = 0,
    ON_OPEN_MISSION_POPUP = 1,
    ON_ENTER_MISSION_POPUP = 2,
}

public enum MovementMode
{
    GO_TO_MISSIONS_BUTTON = 0,
    GO_TO_MISSION = 1,
}

public enum NavigationAction
{
    NavigateTo = 0,
    Back = 1,
    ClosePopup = 2,
}

public enum NavigationActionPriority
{
    ExecuteIfReady = 0,
    ExecuteWhenReady = 1,
}

public enum NavigationQueueAction
{
    Discard = 0,
    Enqueue = 1,
}

public enum ObjectType
{
    PARTICLE = 0,
    SPRITE = 1,
}

public enum OpenEvent
{
    ANIMATION_ENDED = 0,
    ENTER = 1,
}

/// <summary>
/// The eight directions run clockwise from Top in steps of one, so adding 4 modulo 8 gives the
/// opposite side (Top 0 to Bot 4, TopRight 1 to BotLeft 5); None at 8 lies outside that cycle.
/// </summary>
public enum Orientation
{
    Top = 0,
    TopRight = 1,
    Right = 2,
    BotRight = 3,
    Bot = 4,
    BotLeft = 5,
    Left = 6,
    TopLeft = 7,
    None = 8,
}

public enum ProtocolType
{
    FTP = 0,
    HTTP = 1,
    HTTPS = 2,
    FILE = 3,
}

/// <summary>
/// Unlike Orientation, members run counter-clockwise from RIGHT, one per 45-degree step: UP is 2
/// and DOWN_RIGHT is 7.
/// </summary>
public enum SWGlowEffectDirection
{
    RIGHT = 0,
    RIGHT_UP = 1,
    UP = 2,
    UP_LEFT = 3,
    LEFT = 4,
    DOWN_LEFT = 5,
    DOWN = 6,
    DOWN_RIGHT = 7,
}

public enum SWGlowEffectType
{
    BRIGHT_GLOW = 0,
    ELECTRIC_GLOW = 1,
    DIRECTIONAL_GLOW = 2,
}

public enum SceneContextType
{
    NONE = 0,
    MAP = 1,
    LEVEL = 2,
}

public enum SwaperStatus
{
    NONE = 0,
    NORMAL = 1,
    HIGHLIGHT = 2,
    DISABLED = 3,
    LOCKED = 4,
}

public enum TargetGameScene
{
    Default = 0,
    Game = 1,
    GameSummer = 2,
}

/// <summary>
/// Uses the same numbers as TileMoveDirection (Left 0, Top 1, Right 2, Bottom 3, Count 4), so
/// casting between the two keeps the side; Count counts the sides and is not one itself.
/// </summary>
public enum TileMatchDirection
{
    Left = 0,
    Top = 1,
    Right = 2,
    Bottom = 3,
    Count = 4,
}

public enum TileMoveDirection
{
    Left = 0,
    Top = 1,
    Right = 2,
    Bottom = 3,
    Count = 4,
}

public enum TutorialLauncherDestroyEffect
{
    NONE = 0,
    LINK_AND_DESTROY = 1,
}

public enum TutorialPowerUpUseMode
{
    NONE = 0,
    INFINITE = 1,
    SET_QUANTITY = 2,
}

public enum UICounterPanelExitMode
{
    InstantDisable = 0,
    FadeOut = 1,
    StuckOnGrey = 2,
    InstantDestroy = 3,
}

/// <summary>
/// The flags sit in bits 24, 25 and 26 and combine with a bitwise OR: FlipX | Rot90 is 0x05000000.
/// To test a flag, mask with it, since None is 0.
/// </summary>
[Flags]
public enum tk2dTileFlags
{
    None = 0,
    FlipX = 0x01000000,
    FlipY = 0x02000000,
    Rot90 = 0x04000000,
}
