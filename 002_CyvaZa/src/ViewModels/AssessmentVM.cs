/*
 * Raises property-change notifications for assessment bindings; any exception thrown by a
 * subscriber during notification goes to crash tracking instead of reaching the caller.
 */
using System;
using System.ComponentModel;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CyvaZa.ViewModels
{
    public class AssessmentVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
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
