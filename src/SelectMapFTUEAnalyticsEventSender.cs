/*
 * Sends each time the selected map's name equals mapName; it never removes its listener, so
 * repeated selections send again.
 */
using ObnoNex.UI.Windows;

public class SelectMapFTUEAnalyticsEventSender : AbstractFTUEAnalyticsEventSender
{
	public string mapName;

	private void Awake ()
	{
		DroidBayWindowLogic.OnSelectMap += HandleOnSelectMap;
	}

	private void OnDestroy ()
	{
		DroidBayWindowLogic.OnSelectMap -= HandleOnSelectMap;
	}

	private void HandleOnSelectMap (string mapName)
	{
		if (mapName == this.mapName)
		{
			Send ();
		}
	}
}
