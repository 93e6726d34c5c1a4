/// <summary>
/// Which sound set of the current memory is loaded: the one heard on the map or the one heard in a level.
/// </summary>
public enum SoundLocationType
{
    MAP = 0,
    GAME = 1,
}
