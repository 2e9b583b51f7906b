/*
 * Log severity levels with fixed values, from Info at 0 up to Fatal at 2.
 */
namespace TelsaTo.Log
{
    public enum ErrorLevel
    {
        Info = 0, 
        Critical = 1,
        Fatal = 2
    }
}
