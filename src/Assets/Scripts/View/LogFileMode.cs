/// <summary>
/// Tracks whether log file handling is stopped, running or paused.
/// </summary>
public enum LogFileMode
{
    Stopped,
    Running,
    Paused
}
