/*
 * Log severity levels, rising from VERBOSE at 0 to ERROR at 4, then ALWAYS and DISABLED.
 */
namespace ElmeNex.Core.Debug
{
    public enum LogLevel
    {
        VERBOSE = 0,
        DEBUG = 1,
        INFO = 2,
        WARNING = 3,
        ERROR = 4,
        ALWAYS = 5,
        DISABLED = 6,
    }
}
