namespace Weldemex.Dashboard.Services
{
    /// <summary>
    /// Read-only facts for display; callers cannot set either value.
    /// </summary>
    public interface IAppInfo
    {
        /// <summary>
        /// Version of the application
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Message that display on the page status.
        /// </summary>
        string Details { get; }
    }
}
