// The host's start: opens the app against the server named by GARSATEC_SERVER (default
// http://127.0.0.1:5080/) and prints what its screen shows until it quits. Typing "back" presses the back
// button; "photo <file>" puts a picture file in the device's camera and gallery; "quit" (or Ctrl+C) closes
// the app.
using System;
using System.Threading;

namespace GarsaTec.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            AppHost host;
            try
            {
                host = AppHost.Start(echo: true);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("The app did not start: " + e);
                return 1;
            }
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                host.Stop();
            };
            var input = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.StartsWith("photo ", StringComparison.Ordinal))
                    {
                        Android.Runtime.HeadlessMedia.CameraPicture = Android.Runtime.HeadlessMedia.GalleryPicture = line.Substring(6).Trim();
                        continue;
                    }
                    switch (line.Trim())
                    {
                        case "back":
                            host.PressBackAsync();
                            break;
                        case "quit":
                            host.Stop();
                            return;
                    }
                }
            })
            {
                IsBackground = true,
            };
            input.Start();
            host.Exited.Wait();
            Console.WriteLine("The app has quit.");
            return 0;
        }
    }
}
