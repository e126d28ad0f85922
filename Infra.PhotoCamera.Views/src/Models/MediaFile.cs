namespace Infra.PhotoCamera.Models
{
    /// <summary>
    /// A photo taken with the camera or picked from the gallery, stored as a file.
    /// </summary>
    public class MediaFile
    {
        public string Path { get; set; }
    }
}
