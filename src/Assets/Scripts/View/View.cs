/// <summary>
/// Contract every view keeps: set up by the ViewManager, and able to take log output with or
/// without a log type.
/// </summary>
public interface View
{
    void Initialize(ViewManager vM_);

    void Log(string output);

    void Log(string output, int logType);
}
