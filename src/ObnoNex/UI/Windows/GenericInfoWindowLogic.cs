/*
 * Declares a window logic type with no behaviour beyond its RenneZoWindowLogic base.
 */
using UnityEngine;
using Logger = ElmeNex.Core.Utils.Logger;

namespace ObnoNex.UI.Windows
{
	public class GenericInfoWindowLogic : RenneZoWindowLogic
	{
	}
}
