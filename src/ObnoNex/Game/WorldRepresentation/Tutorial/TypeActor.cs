namespace ObnoNex.Game.WorldRepresentation.Tutorial
{
    /// <summary>
    /// Brought in with "using static" by the background actor controllers; it holds no members.
    /// </summary>
    public static class TypeActor
    {
    }
}
