// Not in the real package: the device's camera and gallery, which on a phone are other apps that an activity
// starts for a result. The picture the camera takes next (CameraPicture) and the one the user picks next in
// the gallery (GalleryPicture) are picture files that a test or the host puts there; each is taken once.
// While one is unset, the user backs out of that app (Result.Canceled).
using System.IO;
using Android.App;
using Android.Content;
using Android.Provider;

namespace Android.Runtime
{
    public static class HeadlessMedia
    {
        public static string CameraPicture { get; set; }

        public static string GalleryPicture { get; set; }

        /// <summary>
        /// What the app that handles the intent answers: the camera writes its picture to the file named by
        /// the intent's ExtraOutput; the gallery answers the picked file's address as the result's Data. No
        /// other app is installed.
        /// </summary>
        internal static (Result result, Intent data) Answer(Intent intent)
        {
            switch (intent.Action)
            {
                case MediaStore.ActionImageCapture:
                    var output = intent.Extras?.GetParcelable(MediaStore.ExtraOutput) as Android.Net.Uri;
                    if (CameraPicture == null || output == null)
                    {
                        return (Result.Canceled, null);
                    }
                    File.Copy(CameraPicture, output.Path, true);
                    CameraPicture = null;
                    return (Result.Ok, null);
                case Intent.ActionPick:
                case Intent.ActionGetContent:
                    if (GalleryPicture == null)
                    {
                        return (Result.Canceled, null);
                    }
                    var picked = new Java.IO.File(GalleryPicture);
                    GalleryPicture = null;
                    return (Result.Ok, new Intent { Data = Android.Net.Uri.FromFile(picked) });
                default:
                    throw new ActivityNotFoundException("No activity found to handle " + intent.Action);
            }
        }
    }
}
