// Stand-in for the SilverlightPhoneDatabase library, written from this code base's callers
// (AccountHelper's Common/DBHelper.cs). A database is one file in the application's isolated
// store, "<name>.db": an XML document with one Table element per row type, keyed by the type's
// full name and holding the rows as XmlSerializer text. Save writes every table; a table read
// from the file is turned back into rows the first time Table<T>() asks for it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace SilverlightPhoneDatabase
{
    public class Database
    {
        private readonly string name;
        // Per row type's full name: the live ObservableCollection<T>, or the XElement read from
        // the file while nobody has asked for that table yet.
        private readonly Dictionary<string, object> tables = new Dictionary<string, object>();

        private Database(string name)
        {
            this.name = name;
        }

        public static bool DoesDatabaseExists(string name)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return store.FileExists(FileName(name));
            }
        }

        public static Database CreateDatabase(string name)
        {
            return new Database(name);
        }

        public static Database OpenDatabase(string name)
        {
            Database db = new Database(name);
            XDocument doc;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(FileName(name), FileMode.Open, FileAccess.Read, store))
            {
                doc = XDocument.Load(stream);
            }
            foreach (XElement table in doc.Root.Elements("Table"))
            {
                db.tables[(string)table.Attribute("Type")] = table;
            }
            return db;
        }

        public ObservableCollection<T> Table<T>()
        {
            object table;
            if (!tables.TryGetValue(typeof(T).FullName, out table))
            {
                return null;
            }
            XElement stored = table as XElement;
            if (stored != null)
            {
                ObservableCollection<T> rows = new ObservableCollection<T>();
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                foreach (XElement row in stored.Elements())
                {
                    rows.Add((T)serializer.Deserialize(row.CreateReader()));
                }
                tables[typeof(T).FullName] = rows;
                return rows;
            }
            return (ObservableCollection<T>)table;
        }

        public void CreateTable<T>()
        {
            if (tables.ContainsKey(typeof(T).FullName))
            {
                throw new InvalidOperationException("Table " + typeof(T).FullName + " already exists.");
            }
            tables[typeof(T).FullName] = new ObservableCollection<T>();
        }

        public void Save()
        {
            XElement root = new XElement("Database", new XAttribute("Name", name));
            foreach (KeyValuePair<string, object> pair in tables)
            {
                XElement table = pair.Value as XElement;
                if (table == null)
                {
                    table = new XElement("Table", new XAttribute("Type", pair.Key));
                    // Rows are written as the table's row type, the type they are read back as.
                    XmlSerializer serializer = new XmlSerializer(pair.Value.GetType().GetGenericArguments()[0]);
                    foreach (object row in (System.Collections.IEnumerable)pair.Value)
                    {
                        XDocument text = new XDocument();
                        using (XmlWriter writer = text.CreateWriter())
                        {
                            serializer.Serialize(writer, row);
                        }
                        table.Add(text.Root);
                    }
                }
                root.Add(table);
            }
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(FileName(name), FileMode.Create, FileAccess.Write, store))
            {
                new XDocument(root).Save(stream);
            }
        }

        private static string FileName(string name)
        {
            return name + ".db";
        }
    }
}
