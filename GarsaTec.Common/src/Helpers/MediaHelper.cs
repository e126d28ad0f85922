using Infra.Common.Config;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;

namespace GarsaTec.Common.Helpers
{
    /// <summary>
    /// Pictures on the file server (Configuration.File_url): upload of a photo and the address
    /// to show a stored picture.
    /// </summary>
    public static class MediaHelper
    {
        private const string UploadPath = "api/File/UploadImage";

        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>
        /// Sends the photo as multipart form data (fields maCT, fileApiKey and file) and returns
        /// the address the server answers, in the {StatusCode, Message, Data} envelope, or an
        /// empty string on any failure. The photo may be the picture's bytes, a stream, a file
        /// path, or an object with a GetStream() method or a Path, FullPath or FilePath property.
        /// </summary>
        public static async Task<string> UploadImageAsyncNewV2(string maCT, string fileApiKey, object photo)
        {
            try
            {
                var data = ReadPhoto(photo);
                if (data == null || data.Length == 0)
                {
                    return "";
                }
                using (var content = new MultipartFormDataContent())
                using (var request = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(Configuration.File_url), UploadPath)))
                {
                    content.Add(new StringContent(maCT ?? ""), "maCT");
                    content.Add(new StringContent(fileApiKey ?? ""), "fileApiKey");
                    var file = new ByteArrayContent(data);
                    file.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                    content.Add(file, "file", "avatar.jpg");
                    request.Content = content;
                    using (var response = await Client.SendAsync(request))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            return "";
                        }
                        var answer = JObject.Parse(await response.Content.ReadAsStringAsync());
                        if ((int?)answer["StatusCode"] != 0)
                        {
                            return "";
                        }
                        return (string)answer["Data"] ?? "";
                    }
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// An empty address gives fallbackImage (a picture of the app); a relative address is
        /// taken from the file server.
        /// </summary>
        public static string GetImagePreviewLink(string url, string fallbackImage)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return fallbackImage;
            }
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri absolute) && (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps))
            {
                return url;
            }
            return Configuration.File_url.TrimEnd('/') + "/" + url.TrimStart('/');
        }

        private static byte[] ReadPhoto(object photo)
        {
            switch (photo)
            {
                case null:
                    return null;
                case byte[] bytes:
                    return bytes;
                case Stream stream:
                    return ReadAll(stream);
                case string path:
                    return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
            var type = photo.GetType();
            var getStream = type.GetMethod("GetStream", Type.EmptyTypes);
            if (getStream != null && typeof(Stream).IsAssignableFrom(getStream.ReturnType))
            {
                using (var stream = (Stream)getStream.Invoke(photo, null))
                {
                    return stream == null ? null : ReadAll(stream);
                }
            }
            foreach (var name in new[] { "Path", "FullPath", "FilePath" })
            {
                var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (property != null && property.PropertyType == typeof(string))
                {
                    return ReadPhoto(property.GetValue(photo));
                }
            }
            return null;
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
