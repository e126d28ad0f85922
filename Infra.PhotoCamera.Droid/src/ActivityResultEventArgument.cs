using System;
using Android.App;
using Android.Content;

namespace Infra.PhotoCamera.Droid
{
    /// <summary>
    /// One activity result: the request it answers, how it ended and the data it returned.
    /// </summary>
    public class ActivityResultEventArgument : EventArgs
    {
        public ActivityResultEventArgument(int requestCode, Result resultCode, Intent data)
        {
            RequestCode = requestCode;
            ResultCode = resultCode;
            Data = data;
        }

        public int RequestCode { get; }
        public Result ResultCode { get; }
        public Intent Data { get; }
    }
}
