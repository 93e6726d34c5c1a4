using System.Collections.Generic;
using ElmeNex.Core.Utils;

/// <summary>
/// Chooses which optional log topics ("LockEventSystem", "FTUE Tweak"…) are written.
/// </summary>
public class DebugController : Singleton<DebugController>
{
    public bool showAllLogs = false;
    public List<string> logTopics = new List<string>();

    public bool ShowLogs(string topic)
    {
        return showAllLogs || logTopics.Contains(topic);
    }
}
