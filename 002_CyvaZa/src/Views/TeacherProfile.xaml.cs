/*
 * Fills a teacher profile page from the constructor's text values, showing a fixed message for any
 * blank field and a bundled logo when no picture is given, and runs a page extension after every
 * size allocation.
 */
using System;
using CyvaZa.Extensions;
using Xamarin.Forms;

namespace CyvaZa.Views
{
    public partial class TeacherProfile : Base.ContentPageBase
    {
        private readonly string emptyfieldmsg = "The Teacher has not filled this out.";

        public TeacherProfile(string name, string icon, string year, string degree, string bio, string exp, string university)
        {
            InitializeComponent();

            // The original icon string, untrimmed, goes through Xamarin.Forms'
            // string-to-ImageSource conversion.
            TeacherProfilePicture.Source = icon == null || icon.Trim() == String.Empty ? ImageSource.FromFile("vertical_logo.png") : (ImageSource)icon;
            // Whitespace-only input counts as blank, so "  " shows the message; other values are
            // shown trimmed.
            TeacherName.Text = name == null || name.Trim() == String.Empty ? emptyfieldmsg : name.Trim();
            TeacherUni.Text = university == null || university.Trim() == String.Empty ? emptyfieldmsg : university.Trim();
            TeacherYear.Text = year == null || year.Trim() == String.Empty ? emptyfieldmsg : year.Trim();
            TeacherDegree.Text = degree == null || degree.Trim() == String.Empty ? emptyfieldmsg : degree.Trim();
            TeacherDescription.Text = bio == null || bio.Trim() == String.Empty ? emptyfieldmsg : bio.Trim();
            TeacherExp.Text = exp == null || exp.Trim() == String.Empty ? emptyfieldmsg : exp.Trim();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The base call runs first, then the extension runs on each resize, not just once.
            base.OnSizeAllocated(width, height);
            this.FixTabBarPaddingsOnIOsForModal();
        }
    }
}
