using System.Collections.Generic;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours.Abstract
{
    /// <summary>
    /// How a character picks its targets under a kind of win condition. Behaviours create it by type
    /// name (AssetActionForWinCondition pairs a win condition with one) and pass it the win
    /// condition's value; it returns the candidate tiles as lists in order of preference.
    /// </summary>
    public abstract class AbstractActionForWinCondition
    {
        public abstract List<List<AbstractTile>> GetTargets(object condition = null);
    }
}
