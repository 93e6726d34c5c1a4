/// <summary>
/// Holds the enums naming each virtual item and each item type; VirtualPaymentsManager dispatches
/// purchases on the type, and VirtualItemsDatabase can write enums with these names.
/// </summary>
public class VirtualItemData
{
    public enum VirtualItemIds
    {
        SOFT_COIN,
        PU_BLASTER,
        PU_MOTIVATOR,
        PU_SAW,
        PU_RAY,
        PU_BB8POWERUP,
        PU_R2D2,
        LIFES,
        INFINITE_LIFES,
        MOVES,
        KEYS,
        HARD_COIN,
        GATE,
    }

    public enum VirtualItemTypes
    {
        HARD_CURRENCY,
        POWERUP,
        DROIDPOWERUP,
        LIFE,
        MOVES,
        KEYS,
        SOFT_CURRENCY,
        LOCK,
        INFINITE_LIFES
    }
}
