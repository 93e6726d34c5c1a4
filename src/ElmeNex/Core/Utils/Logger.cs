namespace ElmeNex.Core.Utils
{
    /// <summary>
    /// The logger some windows alias; they log through Debug and DebugTools.Debugger, so it holds no member.
    /// </summary>
    public static class Logger
    {
    }
}
