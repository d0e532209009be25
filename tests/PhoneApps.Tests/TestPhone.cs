using System.IO.IsolatedStorage;
using System.Windows;
using PhoneHost;
using Xunit;

// The stand-in is one phone: the tests take turns on it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhoneApps.Tests
{
    /// <summary>A fresh phone for each test: empty isolated storage and no app running.</summary>
    internal static class TestPhone
    {
        public static void Wipe()
        {
            StandIn.Reset();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (var f in store.GetFileNames("*")) store.DeleteFile(f);
            }
        }

        /// <summary>Saves one entry on NewChargeView (type 0 支出, 1 收入) and checks that the app goes back to MainView.</summary>
        public static void Enter(Host host, string title, int type, string amount)
        {
            host.Run("tap tilesControl/0");
            host.Run("type tbChargeTitle " + title);
            host.Run("pick ListPicker#0 " + type);
            host.Run("type TextBox#1 " + amount);
            Assert.StartsWith("> appbar 0\n== MainView", host.Run("appbar 0"));
        }

        /// <summary>Starts the app on a fresh phone through the host, as `dotnet run --project stubs/PhoneHost -- APP` does.</summary>
        public static Host Start(string app)
        {
            Wipe();
            return Host.Start(app);
        }
    }
}
