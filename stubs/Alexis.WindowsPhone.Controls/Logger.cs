// Stand-in for the logger of the Alexis.WindowsPhone.Controls library, written from this code
// base's callers (AccountHelper's MainViewModel). Each call appends one line, "time<TAB>title<TAB>
// message", to the file "Log.txt" in the application's isolated store.
using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;

namespace Alexis.WindowsPhone.Controls.Logger
{
    public static class LogHelper
    {
        private const string FileName = "Log.txt";

        public static void Log(string title, string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "\t" + title + "\t" + message;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(FileName, FileMode.Append, FileAccess.Write, store))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.WriteLine(line);
            }
        }
    }
}
