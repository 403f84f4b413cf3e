/*
 * Plain data holder for one content menu entry, with settable properties and no logic.
 */
namespace CyvaZa.Views
{
    class ContentMenuItem
    {
        public string Icon { get; set; }
        public int Id { get; set; }
        //menu i selected idsi
        public int SelectedId { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Date is stored as unparsed text.
        /// </summary>
        public string Date { get; set; }
        public string ContentType { get; set; }
    }
}
