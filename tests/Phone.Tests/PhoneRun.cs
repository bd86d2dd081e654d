using System;
using System.IO;
using Phone;
using TechApi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Phone.Tests
{
    /// <summary>A back end on a free port and a phone with its own storage, driven as the user would.</summary>
    public sealed class PhoneRun : IDisposable
    {
        public readonly TechApiServer Server = TechApiServer.Start();
        public readonly string Storage = Directory.CreateTempSubdirectory("phone").FullName;
        public HeadlessPhone Phone;
        public string Screen;

        public PhoneRun() => Start();

        public void Start()
        {
            Phone?.Dispose();
            Phone = new HeadlessPhone(Storage, Server.Url);
            Screen = Phone.Boot();
        }

        public string Do(params string[] commands)
        {
            foreach (var command in commands) Screen = Phone.Run(command);
            return Screen;
        }

        /// <summary>Waits (5 s at most) for text that work the phone does not count as busy (database writes) puts on the screen.</summary>
        public string WaitFor(string text)
        {
            for (var i = 0; i < 50 && !Screen.Contains(text); i++) Do("wait 0.1");
            return Screen;
        }

        public string SignIn(string email = "tech1@example.com", string password = "Passw0rd!") =>
            Do("type UserNameEditText " + email, "click LoginButton", "type PasswordEditText " + password, "click LoginButton");

        public void Dispose()
        {
            Phone.Dispose();
            Server.Stop();
            Directory.Delete(Storage, true);
        }
    }
}
