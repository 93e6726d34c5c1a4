using System.Collections.Generic;
using ObnoNex.Game;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ObnoNex.UI
{
	/// <summary>
	/// Shows or hides every score object at once.
	/// </summary>
	public class GameUIScoreGamoObject : MonoBehaviour
	{
		#region public properties

		public List<GameObject> ScoreGO;

		#endregion

		#region Public methods
		/// <summary>
		/// Sets the score go visible.
		/// </summary>
		/// <param name="visible">If set to <c>true</c> visible.</param>
		public void SetScoreGOVisible(bool visible)
		{
			// A null or empty list is a no-op; a null entry in the list would throw.
			if(ScoreGO != null && ScoreGO.Count > 0)
			{
				foreach(GameObject item in ScoreGO)
				{
					item.gameObject.gameObject.SetActive(visible);
				}
			}
		}

		#endregion
	}
}
