/// <summary>
/// The copy the player keeps when the local and the cloud save games disagree.
/// </summary>
public enum SelectConflictType
{
    LOCAL = 0,
    CLOUD = 1,
}
