using System;

namespace Infra.PhotoCamera.Droid
{
    /// <summary>
    /// The activity that hands its activity results (photos taken or picked) to the camera library.
    /// </summary>
    public interface ICameraActivity
    {
        event EventHandler<ActivityResultEventArgument> OnActivityResultEvent;
    }
}
