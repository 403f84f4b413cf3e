/*
 * Reads this app's own package info from the package manager through the application context.
 * GetVersion returns the version name string and GetBuild the integer version code, and each call
 * queries the package manager anew.
 */
using Android.Content;
using CyvaZa.Services;
using Xamarin.Forms;

namespace CyvaZa.Droid
{
    public class Version_Android : IAppVersion
    {
        public string GetVersion()
        {
            var context = global::Android.App.Application.Context;

            var version = context.PackageManager.GetPackageInfo(context.PackageName, 0);

            return version.VersionName;
        }
        public int GetBuild()
        {
            var context = global::Android.App.Application.Context;
            var version = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            return version.VersionCode;
        }
       

    }
}
