namespace Infra.Common.Droid.Services
{
    /// <summary>
    /// Facebook sign-in on Android. The activity passes its results to the implementation's callback
    /// manager so that a running login completes.
    /// </summary>
    public interface IFacebookManager
    {
    }
}
