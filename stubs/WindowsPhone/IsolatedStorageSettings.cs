// Stand-in for Windows Phone's System.IO.IsolatedStorage.IsolatedStorageSettings (part of the
// phone platform, not of .NET), written from this code base's callers. The settings live in one
// file in the application's isolated store: per key, the value's assembly-qualified type name and
// its XmlSerializer text. The file is read on first use of ApplicationSettings and written by Save.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings.xml";
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                {
                    IsolatedStorageSettings settings = new IsolatedStorageSettings();
                    settings.Load();
                    applicationSettings = settings;
                }
                return applicationSettings;
            }
        }

        /// <summary>Forgets what was read, so that the next use reads the file again (a new start).</summary>
        internal static void Reset()
        {
            applicationSettings = null;
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public ICollection Keys
        {
            get { return values.Keys; }
        }

        public int Count
        {
            get { return values.Count; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            if (values.TryGetValue(key, out stored))
            {
                value = (T)stored;
                return true;
            }
            value = default(T);
            return false;
        }

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        public bool Remove(string key)
        {
            return values.Remove(key);
        }

        /// <summary>
        /// The file is written only when Save is called here, while the phone also saves
        /// application settings on its own when the application closes.
        /// </summary>
        public void Save()
        {
            XElement root = new XElement("Settings");
            foreach (KeyValuePair<string, object> pair in values)
            {
                XElement setting = new XElement("Setting", new XAttribute("Key", pair.Key));
                if (pair.Value != null)
                {
                    Type type = pair.Value.GetType();
                    XDocument text = new XDocument();
                    using (XmlWriter writer = text.CreateWriter())
                    {
                        // XmlSerializer takes only public types with a parameterless constructor
                        // and cannot write dictionaries, so some values the phone's
                        // DataContractSerializer-based settings can store make this call throw
                        // here.
                        new XmlSerializer(type).Serialize(writer, pair.Value);
                    }
                    setting.Add(new XAttribute("Type", type.AssemblyQualifiedName), text.Root);
                }
                root.Add(setting);
            }
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(FileName, FileMode.Create, FileAccess.Write, store))
            {
                new XDocument(root).Save(stream);
            }
        }

        private void Load()
        {
            XDocument doc;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                {
                    return;
                }
                using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(FileName, FileMode.Open, FileAccess.Read, store))
                {
                    doc = XDocument.Load(stream);
                }
            }
            foreach (XElement setting in doc.Root.Elements("Setting"))
            {
                string key = (string)setting.Attribute("Key");
                string typeName = (string)setting.Attribute("Type");
                if (typeName == null)
                {
                    values[key] = null;
                    continue;
                }
                // A value whose type can no longer be found or read is left out.
                Type type = Type.GetType(typeName, false);
                XElement text = setting.Elements().FirstOrDefault();
                if (type == null || text == null)
                {
                    continue;
                }
                try
                {
                    values[key] = new XmlSerializer(type).Deserialize(text.CreateReader());
                }
                catch (InvalidOperationException)
                {
                }
            }
        }
    }
}
