/*
 * Passes the first configuration parameter, cast to string, to the current popup's
 * PlanetUnlockedWindowLogic as its planet.
 */
using ElmeNex.Core.Utils;

public class PlanetUnlockedConfigurator : WindowViewConfigurator {
	protected override void DynamicConfigure(WindowViewConfiguration configuration) {
        (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as PlanetUnlockedWindowLogic).SetPlanet((string)configuration.parameters[0]);
	}
}
