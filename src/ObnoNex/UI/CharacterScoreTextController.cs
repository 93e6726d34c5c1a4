namespace ObnoNex.UI
{
    /// <summary>
    /// The counter over a character that shows the tiles it has taken.
    /// </summary>
    public class CharacterScoreTextController : CounterTweener
    {
    }
}
