/*
 * Contract for win-condition entries: Deserialize fills fields from a parsed JSON dictionary and
 * returns this, GetData builds display data, and UpdateWinCondition adds a matching component
 * under a MultipleWinConditions object. Clone is shallow.
 */
using System;


namespace Core.Json.Levels.WinConditionsSerializer
{
	[Serializable]
	public abstract class AbstractWinConditionSerializer: ICloneable
	{
		public abstract WinConditionData GetData();

		public abstract AbstractWinConditionSerializer Deserialize(object winConditionSerializer, object thumbnailsPath);

		public abstract void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath);

		public AbstractWinConditionSerializer()
		{
		}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}
	}
}
