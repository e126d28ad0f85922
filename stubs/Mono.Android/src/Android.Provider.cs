// Stand-in for Android.Provider.MediaStore (Mono.Android): the intent action that asks the camera app for
// a photo, and the extra naming the file it writes the photo to.
namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}
