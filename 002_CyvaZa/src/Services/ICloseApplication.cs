namespace CyvaZa.Services
{
    public interface ICloseApplication
    {
        /// <summary>
        /// Platform-specific; MainActivity registers CloseApp for Android.
        /// </summary>
        void CloseApplication();
    }
}
