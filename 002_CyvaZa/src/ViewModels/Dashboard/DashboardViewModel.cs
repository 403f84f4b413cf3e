/*
 * Holds the dashboard's tabs. The constructor copies the supplied sequence once into an observable
 * collection, so later changes to the source sequence are not reflected.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CyvaZa.ViewModels.Dashboard
{
    public sealed class DashboardViewModel
    {
        public ObservableCollection<DashboardTabViewModel> Items { get; }

        public DashboardViewModel(IEnumerable<DashboardTabViewModel> tabsList)
        {
            Items = new ObservableCollection<DashboardTabViewModel>(tabsList);
        }
    }
}
