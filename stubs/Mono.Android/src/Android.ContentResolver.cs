// Stand-in for Android.Content.ContentResolver and ActivityNotFoundException (Mono.Android): reading a file
// that another app hands over by its address (file:// addresses here), and the error of an intent that no
// installed app handles.
using System;
using System.IO;

namespace Android.Content
{
    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public class ContentResolver : Java.Lang.Object
    {
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            if (uri?.Scheme != "file")
            {
                throw new FileNotFoundException("No content provider: " + uri);
            }
            return File.OpenRead(uri.Path);
        }
    }
}
