/*
 * Tracks whether the dashboard menu is presented and raises a change notification only when the
 * value actually changes; notification errors go to crash tracking.
 */
using System;
using System.ComponentModel;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CyvaZa.ViewModels
{
    public class DashboardVM : INotifyPropertyChanged
    {
        public bool ispresented = false;
        public bool MenuIsPresented
        {
            get { return ispresented; }
            set
            {
                // Re-setting the same value raises no event; writing the public field directly
                // also skips notification.
                if(ispresented == value) return;

                ispresented = value; 
                NotifyPropertyChanged("MenuIsPresented");

            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            try
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
