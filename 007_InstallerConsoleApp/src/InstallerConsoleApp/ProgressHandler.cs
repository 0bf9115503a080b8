namespace Weldemex.Dashboard.Setup
{
    /// <summary>
    /// Reports a log message (progress is null) or the part of the current step that is done, from 0 to 1 (message is null).
    /// </summary>
    public delegate void ProgressHandler(string message, float? progress);
}
