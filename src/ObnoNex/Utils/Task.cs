namespace ObnoNex.Utils
{
    /// <summary>
    /// A method with no arguments that RenneZoUtils invokes later (by its name for Unity's Invoke, or
    /// directly when time is frozen).
    /// </summary>
    public delegate void Task();
}
