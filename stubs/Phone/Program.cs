// Stand-in host for the phone: starts the back end (unless TECHAPI_URL is set), boots the app on the headless phone,
// then reads commands from standard input and prints the screen after each.
using System;
using System.IO;
using TechApi;

namespace Phone
{
    public static class Program
    {
        public static void Main()
        {
            var storage = Environment.GetEnvironmentVariable("PHONE_STORAGE")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".techmobile-phone");
            var url = Environment.GetEnvironmentVariable("TECHAPI_URL");
            var server = string.IsNullOrEmpty(url) ? TechApiServer.Start() : null;
            using (var phone = new HeadlessPhone(storage, server?.Url ?? url))
            {
                Console.WriteLine(phone.Boot());
                string line;
                while (!phone.Closed && (line = Console.ReadLine()) != null && line.Trim() != "quit")
                    if (line.Trim().Length > 0) Console.WriteLine(phone.Run(line));
            }
            server?.Stop();
        }
    }
}
