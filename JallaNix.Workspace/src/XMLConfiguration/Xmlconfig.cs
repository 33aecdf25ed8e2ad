using System;
using System.IO;
using System.Text;
using System.Xml;

namespace JallaNix.XMLConfiguration
{
    /// <summary>
    /// An XML settings file. Values are changed in memory through Settings; the file is written
    /// only by Save and Commit.
    /// </summary>
    public class Xmlconfig
    {
        private XmlDocument _document = new XmlDocument();
        private string _fullPath = "";

        /// <summary>
        /// An empty configuration; NewXml gives it a root element and Save a file.
        /// </summary>
        public Xmlconfig()
        {
        }

        /// <summary>
        /// Loads the file, and throws when it is missing or not XML, unless create is set, which
        /// starts a new document for a missing file.
        /// </summary>
        public Xmlconfig(string fullPath, bool create)
        {
            _fullPath = fullPath;
            if (create && !File.Exists(fullPath))
            {
                NewXml("configuration");
            }
            else
            {
                _document.Load(fullPath);
            }
        }

        /// <summary>
        /// The root element, through which every setting is reached by its path.
        /// </summary>
        public ConfigSetting Settings
        {
            get { return new ConfigSetting(_document.DocumentElement); }
        }

        /// <summary>
        /// Starts a new document holding the XML declaration and the root element only.
        /// </summary>
        public void NewXml(string rootElement)
        {
            _document = new XmlDocument();
            _document.AppendChild(_document.CreateXmlDeclaration("1.0", "utf-8", null));
            _document.AppendChild(_document.CreateElement(rootElement));
        }

        /// <summary>
        /// Writes the whole document to the path, which is remembered for Commit.
        /// </summary>
        public bool Save(string fullPath)
        {
            _fullPath = fullPath;
            return Commit();
        }

        /// <summary>
        /// Writes the whole document to the path it was loaded from or last saved to.
        /// </summary>
        public bool Commit()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(_fullPath, settings))
            {
                _document.Save(writer);
            }
            return true;
        }

        /// <summary>
        /// Removes every element that holds no text, no attribute and no child element.
        /// </summary>
        public void Clean()
        {
            Settings.Clean();
        }

        /// <summary>
        /// The folder part of the file's path, with its trailing separator.
        /// </summary>
        public string GetPath()
        {
            return _fullPath.Substring(0, _fullPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
        }

        /// <summary>
        /// The file's name, without its folder.
        /// </summary>
        public string GetFile()
        {
            return _fullPath.Substring(_fullPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
        }
    }
}
