/*
 * Loads the text elements of an XML language file into three dictionaries: by key, by numeric id,
 * and key to id. Lookups are then answered from these dictionaries. Open calls Close first, so
 * each call replaces the earlier set. A missing file or malformed XML leaves the tables empty.
 * Lookups never throw for a missing entry: text gives "", an id gives -1, and the by-id getters
 * fall back to a blank Entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace LanguageXML
{
    /// <summary>
    /// Reads a language file: &lt;language&gt;&lt;text key="..." id="n" top="" left="" width="" height=""&gt;text&lt;/text&gt;...
    /// A bare file name opens from the program's own folder.
    /// </summary>
    public class CLanguage
    {
        /// <summary>
        /// The defaults "" and 0 are exactly what a failed lookup returns.
        /// </summary>
        private class Entry
        {
            public string Text = "";
            public int Top, Left, Width, Height;
        }

        private Dictionary<string, Entry> byKey = new Dictionary<string, Entry>();
        private Dictionary<short, Entry> byId = new Dictionary<short, Entry>();
        /// <summary>
        /// Holds only keys whose element carried an id attribute.
        /// </summary>
        private Dictionary<string, short> ids = new Dictionary<string, short>();

        public CLanguage()
        {
        }

        /// <returns>0 when read, -1 when the file is not found, else the line of the XML error</returns>
        public int Open(string file)
        {
            Close();
            // A rooted name, or any name containing a slash or backslash, is used as given, so a
            // relative path resolves against the current directory. A bare name such as "lang.xml"
            // is joined to the base directory.
            string path = Path.IsPathRooted(file) || file.Contains("\\") || file.Contains("/")
                ? file : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            if (!File.Exists(path))
            {
                return -1;
            }
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(path);
            }
            catch (XmlException e)
            {
                // LineNumber can be 0 when the error has no position. Max(1, ...) keeps the result
                // at 1 or more, so it never looks like success (0) or not found (-1).
                return Math.Max(1, e.LineNumber);
            }
            // Only direct children of the root named text are read; other elements are ignored.
            foreach (XmlElement node in doc.DocumentElement.SelectNodes("text"))
            {
                Entry entry = new Entry();
                entry.Text = node.InnerText;
                entry.Top = Attribute(node, "top");
                entry.Left = Attribute(node, "left");
                entry.Width = Attribute(node, "width");
                entry.Height = Attribute(node, "height");
                string key = node.GetAttribute("key");
                // A repeated key overwrites the earlier entry. An element without a key attribute
                // is stored under "".
                byKey[key] = entry;
                if (node.HasAttribute("id"))
                {
                    // A non-numeric id, or one outside -32768..32767, throws from Open and leaves
                    // the entries read so far in place. A repeated id keeps the later entry.
                    short id = short.Parse(node.GetAttribute("id"));
                    byId[id] = entry;
                    ids[key] = id;
                }
            }
            return 0;
        }

        private static int Attribute(XmlElement node, string name)
        {
            int value;
            // A missing or non-integer attribute gives 0, so an empty rectangle reads as all
            // zeros.
            return int.TryParse(node.GetAttribute(name), out value) ? value : 0;
        }

        public void Close()
        {
            byKey.Clear();
            byId.Clear();
            ids.Clear();
        }

        public string GetLangText(string key)
        {
            Entry entry;
            return byKey.TryGetValue(key, out entry) ? entry.Text : "";
        }

        public short GetLangTextID(string key)
        {
            short id;
            // Returns -1 for an unknown key and for a key whose element had no id.
            return ids.TryGetValue(key, out id) ? id : (short)-1;
        }

        public string GetLangTextByID(short id) { return Find(id).Text; }
        public int GetLangRectTopByID(short id) { return Find(id).Top; }
        public int GetLangRectLeftByID(short id) { return Find(id).Left; }
        public int GetLangRectWidthByID(short id) { return Find(id).Width; }
        public int GetLangRectHeightByID(short id) { return Find(id).Height; }

        private Entry Find(short id)
        {
            Entry entry;
            // A fresh Entry is returned on every miss, so callers see "" and zeros and cannot
            // change a shared fallback.
            return byId.TryGetValue(id, out entry) ? entry : new Entry();
        }
    }
}
