namespace CyvaZa.Services
{
    public interface IAppVersion
    {
        string GetVersion();
        /// <summary>
        /// The build number as an integer, separate from the version string.
        /// </summary>
        int GetBuild();
    }
}
