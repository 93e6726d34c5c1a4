/// <summary>
/// The graphics of a pipe tile, scaled by the pipe effect.
/// </summary>
public class PipeRenderer : TileSpriteRenderer
{
}
