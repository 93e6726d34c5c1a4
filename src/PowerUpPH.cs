/// <summary>
/// Pairs a power-up name with a crafting cost and a crafting time in minutes, the constructor
/// storing its craftingTime argument as craftingTimeMinutes. PowerUpsPH exposes a static array of
/// seven such entries built when that class is first used.
/// </summary>
public class PowerUPItem
{
    public string name;
    public int craftingCost;
    public int craftingTimeMinutes;

    public PowerUPItem(string name, int craftingCost, int craftingTime)
    {
        this.name = name;
        this.craftingCost = craftingCost;
        this.craftingTimeMinutes = craftingTime;
    }
}

public static class PowerUpsPH
{
    public static PowerUPItem[] powerUps = new PowerUPItem[]
        {
             new PowerUPItem("Blaster", 20, 30),
             new PowerUPItem("Directional",30, 35),
             new PowerUPItem("CrystalBomb", 30, 45),
             new PowerUPItem("Bomb", 35, 40),
             new PowerUPItem("ColorBomb", 40, 50),
             new PowerUPItem("Movements", 60, 75),
             new PowerUPItem("Loot", 60, 75)
        };
}
