// Stand-in for the Prism.Forms package: the lifecycle callbacks PrismApplicationBase passes to the page on screen.
namespace Prism.AppModel
{
    // Implemented by a page or its view model to hear when the application goes to sleep or resumes.
    public interface IApplicationLifecycleAware
    {
        void OnResume();
        void OnSleep();
    }
}
