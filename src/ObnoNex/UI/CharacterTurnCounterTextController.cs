namespace ObnoNex.UI
{
    /// <summary>
    /// The counter over an enemy character that shows the turns left before it acts.
    /// </summary>
    public class CharacterTurnCounterTextController : CounterTweener
    {
    }
}
