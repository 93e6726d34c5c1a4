/*
 * Parameter for the missions popup: the missions to list and the ids whose entry animation is off.
 */
using System.Collections.Generic;
using ObnoNex.Missions.Data;

namespace ObnoNex.UI.PopUps
{
	public class MissionsPopupConfiguration
	{
		public List<CharacterLevelMissionData> missionsData;

		public List<string> entryAnimDisabledMissionIds;
	}
}
