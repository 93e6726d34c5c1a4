/*
 * Declares the how-to-play panel's window logic, which adds nothing to what it inherits from
 * RenneZoWindowLogic.
 */
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Logger = ElmeNex.Core.Utils.Logger;

namespace ObnoNex.UI.Windows
{
    public class HowToPlayPanelWindowLogic : RenneZoWindowLogic
    {
    }
}
