namespace ObnoNex.ItemSystem
{
    /// <summary>
    /// A copy of a saved power-up: its name and how many uses are left. Changing it does not change the save.
    /// </summary>
    public class PowerUp
    {
        public string name;
        public int quantity;
    }
}
