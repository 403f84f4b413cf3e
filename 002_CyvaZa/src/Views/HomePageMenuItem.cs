/*
 * Holds one menu entry's data as settable properties, with no logic linking them.
 */
namespace CyvaZa.Views
{
    public class HomePageMenuItem
    {
        public string Icon { get; set; }
        public int Id { get; set; }
        public string Title { get; set; }
        public string TitleName { get; set; }
        public string BadgeTxt { get; set; }
        /// <summary>
        /// Set independently of BadgeTxt; nothing here ties visibility to the badge text.
        /// </summary>
        public bool BadgeVis { get; set; }

    }
}
