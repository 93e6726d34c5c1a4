/*
 * Game enumerations for currency, family reward kinds, local-notification formatting and
 * repetition, and virtual payment cost and currency rules. Each member has an explicit integer
 * value.
 */
namespace Core.Json
{
    /// <summary>
    /// Numbered the opposite way from VirtualPaymentCurrencyType: here soft is 0 and hard is 1,
    /// there hard is 0 and soft is 1, so casting one enum to the other swaps soft and hard.
    /// </summary>
    public enum CurrencyEnum
    {
        SoftCoins = 0,
        HardCoins = 1,
    }

    public enum FamilyRewards
    {
        Currency = 0,
        PowerUp = 1,
        Chest = 2,
        Character = 3,
        Consumible = 4,
        Mission = 5,
    }

    public enum LocalNotificationFormatSourceType
    {
        NONE = 0,
        DROID_NAME = 1,
        MAP = 2,
    }

    public enum LocalNotificationRepetitionType
    {
        NONE = 0,
        DAY = 1,
    }

    public enum VirtualPaymentCostType
    {
        PACKAGE = 0,
        SUM_ALL_UNITARY_COSTS = 1,
        SUM_LEFT_UNITARY_COSTS = 2,
        SUM_LEFT_VARIABLE_UNITARY_COST = 3,
    }

    public enum VirtualPaymentCurrencyType
    {
        HARD_CURRENCY = 0,
        SOFT_CURRENCY = 1,
    }
}
