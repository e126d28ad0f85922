using Android.App;
using Android.OS;
using Infra.FirebaseNotification.Droid;
using Infra.PhotoCamera.Droid;
using Infra.PhotoCamera.Services;
using Prism;
using Prism.Ioc;

namespace GarsaTec.Droid
{
    /// <summary>
    /// Android set-up that the shared app gets through Prism: push notifications (channel and the handling
    /// of notification taps that reach the activity as intents) start with the activity, and the platform
    /// services go into the container.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        private readonly Activity _activity;

        public AndroidInitializer(Activity activity, Bundle bundle)
        {
            _activity = activity;
            Initializer.InitService(activity);
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IMediaService>(new MediaService(_activity));
        }
    }
}
