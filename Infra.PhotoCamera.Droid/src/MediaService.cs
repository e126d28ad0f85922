using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Provider;
using Infra.PhotoCamera.Models;
using Infra.PhotoCamera.Services;

namespace Infra.PhotoCamera.Droid
{
    /// <summary>
    /// Photos from the device's camera or gallery app. The activity (an ICameraActivity) hands back
    /// the other app's answer through OnActivityResultEvent; each photo is kept as a file in the app's
    /// cache folder. A cancelled camera or gallery gives null.
    /// </summary>
    public class MediaService : IMediaService
    {
        private const int TakePhotoRequestCode = 7001;
        private const int PickPhotoRequestCode = 7002;

        private readonly Activity _activity;

        public MediaService(Activity activity)
        {
            _activity = activity;
        }

        public Task<IList<MediaFile>> TakePhotoCameraAsync()
        {
            var file = NewPhotoFile();
            var intent = new Intent(MediaStore.ActionImageCapture);
            intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(file));
            return StartForPhotoAsync(intent, TakePhotoRequestCode, data => file.AbsolutePath);
        }

        public Task<IList<MediaFile>> PickPhotoGaleryAsync()
        {
            var intent = new Intent(Intent.ActionPick);
            intent.SetType("image/*");
            return StartForPhotoAsync(intent, PickPhotoRequestCode, data =>
            {
                if (data?.Data == null)
                {
                    return null;
                }
                // The gallery lends its file only for now, so a copy is kept.
                var file = NewPhotoFile();
                using (var input = _activity.ContentResolver.OpenInputStream(data.Data))
                using (var output = File.Create(file.AbsolutePath))
                {
                    input.CopyTo(output);
                }
                return file.AbsolutePath;
            });
        }

        private Java.IO.File NewPhotoFile()
        {
            return new Java.IO.File(_activity.CacheDir, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".jpg");
        }

        /// <summary>
        /// Starts the other app and completes with the photo its answer gives (readPath), or null when
        /// the user backed out.
        /// </summary>
        private Task<IList<MediaFile>> StartForPhotoAsync(Intent intent, int requestCode, Func<Intent, string> readPath)
        {
            var done = new TaskCompletionSource<IList<MediaFile>>();
            var cameraActivity = (ICameraActivity)_activity;
            EventHandler<ActivityResultEventArgument> handler = null;
            handler = (sender, e) =>
            {
                if (e.RequestCode != requestCode)
                {
                    return;
                }
                cameraActivity.OnActivityResultEvent -= handler;
                try
                {
                    var path = e.ResultCode == Result.Ok ? readPath(e.Data) : null;
                    done.TrySetResult(string.IsNullOrEmpty(path) ? null : new List<MediaFile> { new MediaFile { Path = path } });
                }
                catch (Exception ex)
                {
                    done.TrySetException(ex);
                }
            };
            cameraActivity.OnActivityResultEvent += handler;
            _activity.StartActivityForResult(intent, requestCode);
            return done.Task;
        }
    }
}
