/*
 * Old-format currency holder with one soft coin count, which is zero on a new slot.
 */
namespace SaveGame.Slots.None
{
    [System.Serializable]
    public class CurrencySlot
    {
        public int softCoins;

        public CurrencySlot ()
        {
            softCoins = 0;
        }
    }
}
