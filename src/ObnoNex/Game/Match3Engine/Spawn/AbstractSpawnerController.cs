/// <summary>
/// A spawn controller of the board (BasicSpawnerController): how many special tiles to spawn, how
/// many may stand on the board and the rule they are spawned with.
/// </summary>
public abstract class AbstractSpawnerController : ObnoNex.Game.Match3Engine.LevelControllers.Abstract.SpawnerController
{
}
