/*
 * Base for components that report an FTUE step: Send fetches the FTUE analytics controller through
 * DordaTo and passes this GameObject's name; subclasses choose when Send runs.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public abstract class AbstractFTUEAnalyticsEventSender : MonoBehaviour {

	public string stepName;

	protected void Send()
	{
		var ftueController = GetFTUEController();

		if (ftueController == null)
		{
			return;
		}

		if (this == null || this.gameObject == null || ftueController == null)
		{
			return;
		}
		
		ftueController.Send(this.gameObject.name);
	}

	private FTUEAnalyticsController GetFTUEController()
	{
		return DordaTo.Instance.analyticsController.ftueController;
	}
}
