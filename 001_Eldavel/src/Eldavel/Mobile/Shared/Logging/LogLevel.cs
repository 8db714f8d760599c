/*
 * Orders log severities from Trace (0) up to None (6).
 */
namespace Eldavel.Mobile.Shared.Logging
{
    public enum LogLevel
    {
        Trace = 0,

        Debug = 1,

        Info = 2,

        Warn = 3,

        Error = 4,

        Fatal = 5,

        None = 6
    }
}
