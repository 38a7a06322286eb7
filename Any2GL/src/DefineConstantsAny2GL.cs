/// <summary>
/// Holds a fixed log file path as a string constant.
/// </summary>
static class DefineConstantsAny2GL
{
    public const string LOG_FILE = @"c:/temp/log.txt";
}
