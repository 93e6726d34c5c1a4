/*
 * Defines three stateless PropertyAttribute markers that tag serialized fields; they carry no
 * data, so tagged fields differ only by attribute type.
 */
using UnityEngine;

public class BoxesAttribute : PropertyAttribute
{
    #region constructors
    public BoxesAttribute()
    {
    }
    #endregion
}

public class ItemRewardAttribute : PropertyAttribute
{
    #region constructors
    public ItemRewardAttribute()
    {
    }
    #endregion
}

public class PossibleRewardsAttribute : PropertyAttribute
{
    #region Constructors
    public PossibleRewardsAttribute()
    {
    }
    #endregion
}
