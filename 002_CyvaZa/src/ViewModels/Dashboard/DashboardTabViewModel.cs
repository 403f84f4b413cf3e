/*
 * Describes one dashboard tab: its title, its course list and the index of the selected course.
 */
using System.Collections.ObjectModel;

namespace CyvaZa.ViewModels.Dashboard
{
    public class DashboardTabViewModel
    {
        public string Title { get; set; }
        public int SelectedCourseIndex { get; set; }
        public ObservableCollection<DashboardTabCourseViewModel> Courses { get; set; }
    }
}
