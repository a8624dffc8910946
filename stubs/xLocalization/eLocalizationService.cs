// Stand-in for the maker's xLocalization library (outside code that can't be had here): only the
// members the program calls, doing the work in plain text files.
//
// Language files: every "*.loc" file in the root folder is one language, named by its culture
// ("en-US.loc", "ru-RU.loc"). Each line is "uid=text" (the first '=' splits); blank lines and lines
// starting with '#' are skipped; "\n" in a text stands for a line break.
// Config file: lines "key=value"; the key "language" holds the chosen language's LCID.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace xLocalization
{
    public class eLocalizationService
    {
        private const string LANGUAGE_KEY = "language";
        private static eLocalizationService instance;
        private readonly Dictionary<int, Dictionary<string, string>> texts = new Dictionary<int, Dictionary<string, string>>();
        private string configPath;
        private string rootFolderPath;
        private int languageLCID;

        public static eLocalizationService GetInstance()
        {
            return instance ?? (instance = new eLocalizationService());
        }

        /// <summary>
        /// Raised after the current language has been switched.
        /// </summary>
        public event Action OnLanguageUpdate;

        /// <summary>
        /// Returned for a uid that the current language has no text for.
        /// </summary>
        public string SubstituteText { get; set; }

        public IEnumerable<CultureInfo> InstalledLanguages
        {
            get { return texts.Keys.Select(lcid => new CultureInfo(lcid)).ToList(); }
        }

        public CultureInfo CurrentCulture
        {
            get { return new CultureInfo(languageLCID); }
        }

        /// <summary>
        /// Setting another installed language switches to it, saves it in the config file and
        /// raises OnLanguageUpdate; a language that isn't installed is ignored.
        /// </summary>
        public static int LanguageLCIDStatic
        {
            get { return GetInstance().languageLCID; }
            set { GetInstance().SetLanguage(value); }
        }

        public void SetConfigPath(string _path)
        {
            configPath = _path;
        }

        public void SetLocalizationRootFolderPath(string _path)
        {
            rootFolderPath = _path;
        }

        /// <summary>
        /// Reads every language under the root folder, then the chosen language from the config
        /// file; without a valid choice the first installed language is taken.
        /// </summary>
        public void Start()
        {
            texts.Clear();
            if (Directory.Exists(rootFolderPath))
            {
                foreach (string file in Directory.GetFiles(rootFolderPath, "*.loc").OrderBy(f => f, StringComparer.Ordinal))
                {
                    CultureInfo culture = CultureInfo.GetCultureInfo(Path.GetFileNameWithoutExtension(file));
                    texts[culture.LCID] = ReadPairs(file);
                }
            }
            string chosen = File.Exists(configPath) ? ReadPairs(configPath).FirstOrDefault(p => p.Key == LANGUAGE_KEY).Value : null;
            if (int.TryParse(chosen, out int lcid) && texts.ContainsKey(lcid))
            {
                languageLCID = lcid;
            }
            else
            {
                languageLCID = texts.Keys.DefaultIfEmpty(CultureInfo.InvariantCulture.LCID).First();
            }
        }

        public string GetValueById(string _uid)
        {
            if (_uid != null && texts.TryGetValue(languageLCID, out var language) && language.TryGetValue(_uid, out string text))
            {
                return text;
            }
            return SubstituteText;
        }

        private void SetLanguage(int _lcid)
        {
            if (_lcid == languageLCID || !texts.ContainsKey(_lcid))
            {
                return;
            }
            languageLCID = _lcid;
            SaveLanguage();
            OnLanguageUpdate?.Invoke();
        }

        private void SaveLanguage()
        {
            if (string.IsNullOrEmpty(configPath))
            {
                return;
            }
            var lines = File.Exists(configPath)
                ? File.ReadAllLines(configPath).Where(l => !l.TrimStart().StartsWith(LANGUAGE_KEY + "=")).ToList()
                : new List<string>();
            lines.Add(LANGUAGE_KEY + "=" + languageLCID);
            File.WriteAllLines(configPath, lines);
        }

        private static Dictionary<string, string> ReadPairs(string _path)
        {
            var pairs = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(_path))
            {
                int split = line.IndexOf('=');
                if (line.TrimStart().StartsWith("#") || split < 0)
                {
                    continue;
                }
                pairs[line.Substring(0, split).Trim()] = line.Substring(split + 1).Replace("\\n", "\n");
            }
            return pairs;
        }
    }
}
