/*
 * Takes a photo with the device camera app and returns it as a task. TakePictureAsync creates a
 * uniquely named JPEG path under a "LanleTor" folder in the public Pictures directory and starts
 * the capture activity. The activity's result reaches OnResult, which completes the task. The
 * file, the directory and the completion source are static. OnResult reads them, and a second call
 * to TakePictureAsync replaces them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Provider;
using Java.IO;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using CyvaZa.Services;
using Xamarin.Forms;

namespace CyvaZa.Droid
{
    class CameraProvider : ICameraProvider
    {
        private static File file;
        private static File pictureDirectory;
        private static TaskCompletionSource<CameraResult> tcs;
        public Task<CameraResult> TakePictureAsync()
        {
            var intent = new Intent(MediaStore.ActionImageCapture);
            pictureDirectory = new File(
                Android.OS.Environment.GetExternalStoragePublicDirectory(
                    Android.OS.Environment.DirectoryPictures), "LanleTor");

            if (!pictureDirectory.Exists())
            {
                pictureDirectory.Mkdirs();
            }

            // A new Guid in each name keeps separate captures from overwriting each other.
            file = new File(pictureDirectory, String.Format("photo_{0}.jpg", Guid.NewGuid()));
            try
            {
                StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
                StrictMode.SetVmPolicy(builder.Build());

                intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(file));
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                intent.AddFlags(ActivityFlags.GrantWriteUriPermission);

                // The completion source exists before the capture starts, so a failed start fails
                // its task; otherwise the current activity's OnActivityResult calls OnResult.
                tcs = new TaskCompletionSource<CameraResult>();
                // Request code 0 is used; OnResult does not look at it.
                CrossCurrentActivity.Current.Activity.StartActivityForResult(intent, 0);
            }
            catch (System.Exception ex)
            {
                tcs.TrySetException(ex);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>
                    {
                    { "File: CameraProvider", "Method: assigning context" }});
            }

            return tcs.Task;
        }

        public static void OnResult(Android.App.Result resultCode)
        {
            // A cancel completes the task with null, so callers must check for it. Any code other
            // than Ok or Canceled fails the task. The Try methods ignore a second completion.
            if (resultCode == Android.App.Result.Canceled)
                tcs.TrySetResult(null);
            else if (resultCode != Android.App.Result.Ok)
                tcs.TrySetException(new Exception("Unexpected error"));
            else
            {
                var cameraResult = new CameraResult
                {
                    Picture = ImageSource.FromFile(file.Path),
                    FilePath = file.Path
                };
                tcs.TrySetResult(cameraResult);
            }
        }
    }
}
