// Stand-in for Plugin.InputKit (not served by NuGet): the members this app calls.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : Xamarin.Forms.CheckBox
    {
        public enum CheckType
        {
            Material
        }

        /// <summary>
        /// Only stored here; InputKit itself shows this text beside the box.
        /// </summary>
        public string Text { get; set; }
        public double TextFontSize { get; set; }
        public string FontFamily { get; set; }
        public CheckType Type { get; set; }

        public event EventHandler CheckChanged;

        public CheckBox()
        {
            CheckedChanged += (sender, e) => CheckChanged?.Invoke(this, e);
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked) });
        }
    }
}
