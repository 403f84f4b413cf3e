namespace CyvaZa.Services
{
    public interface ILodingPageService
    {
        /// <summary>
        /// True from the show request until the hide request, not while the page is actually on
        /// screen.
        /// </summary>
        bool IsLoading { get; }
        void ShowLoadingPage();
        void HideLoadingPage();
    }
}
