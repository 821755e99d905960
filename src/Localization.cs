/*
 * Language holds a display name, a file-name suffix and a message table read from a binary
 * messages file. Localization picks the current language from PlayerPrefs.LanguageID, exposes it
 * through the static current, and on change swaps message tables and has the loading screen reload
 * its localized texture.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VelroNor
{
    public class Language
    {
        public string name;
        public string suffix;
        public Dictionary<string, string> messages;
        public Language(string name, string suffix)
        {
            this.name = name;
            this.suffix = suffix;
            messages = new Dictionary<string, string>();
        }
        static readonly string MESSAGES = "/Application/Messages/messages.msg";

        public string GetLocalizedPath(string path)
        {
            if (string.IsNullOrEmpty(suffix) || string.IsNullOrEmpty(path))
                return path;

            // Inserts the suffix before the extension, so "/Application/textures/loading.png" with
            // "_DE" becomes "loading_DE.png", and it falls back to the plain path when that file
            // does not exist.
            string localizedPath = Path.ChangeExtension(path, null) + suffix + Path.GetExtension(path);

            if (File.Exists(localizedPath))
                return localizedPath;

            return path;
        }
      
        public bool isProperSuffix(string langSuffix)
        {
            // A language with no suffix also accepts a null, empty or "_en" suffix.
            if (string.IsNullOrEmpty(suffix) && (string.IsNullOrEmpty(langSuffix) || langSuffix.Equals("_en")))
                return true;

            return langSuffix == suffix;
        }

        public void Load()
        {
            messages.Clear();

            // Format: an Int32 count, then that many length-prefixed UTF-8 id and message pairs; a
            // repeated id throws from Dictionary.Add, and literal "\n" sequences become newlines.
            BinaryReader stream = new BinaryReader(File.OpenRead(GetLocalizedPath(MESSAGES)), Encoding.UTF8);

            int messageCount = stream.ReadInt32();

            for (int i = 0; i < messageCount; i++)
            {
                string id = stream.ReadString();
                string message = stream.ReadString().Replace("\\n", "\n");

                messages.Add(id, message);
            }
            stream.Close();
        }

        public void Unload()
        {
            messages.Clear();
        }

        public string this[string id]
        {
            get { return GetMessage(id); }
        }

        /// <summary>
        /// An unknown id yields an empty string, not an exception.
        /// </summary>
        public string GetMessage(string id)
        {
            if (messages.ContainsKey(id))
                return messages[id];

            return string.Empty;
        }
    }

    public class Localization
    {
        public static Language current;

        public Language[] languages =   
        {
            new Language("English", null),
            new Language("EnglishUS", null),
            new Language("German","_DE"),
            new Language("Espaniol","_ES"),
            new Language("French","_FR"),
            new Language("Japanise","_JP")				
        };

        public Localization()
        {
            // LanguageID indexes the array directly, so it must be between 0 and 5.
            current = languages[PlayerPrefs.LanguageID];
            current.Load();
        }

        public void ChangeLanguage(int languageID)
        {
            if (current != null)
                current.Unload();

            PlayerPrefs.LanguageID = languageID;
            current = languages[PlayerPrefs.LanguageID];
            current.Load();

            
            // Game.loading must already exist when the language changes.
            Game.loading.OnLanguageChanged();
        }
    }
}
