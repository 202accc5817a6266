/*
 * Builds a table of language resource dictionaries from XAML files in the Languages folder under
 * the application base, keyed by culture name. When the class is first used, it also merges a
 * built-in English dictionary into the application resources at index 0. Load puts one table entry
 * at the end of the merged list and removes the previous non-default one, so WPF lookups find the
 * chosen language first and English after it. The GetValue overloads read the current dictionary
 * and fall back to the default one, and ResourceExtension lets XAML use the same lookup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Globalization;

namespace JALREVAN.Language.LanguageHelper
{
    public static class LanguageReader
    {
        const string LANGUAGE_PATH = ".\\Languages\\";
        const string RESOURCE_FILE = ".\\Resources\\ApplicationResource.xaml";
        /// <summary>
        /// Starts out as _defaultLanguage; after a successful Load it points at an entry from
        /// _allLanguageResource.
        /// </summary>
        static ResourceDictionary _currentLanguage;
        static ResourceDictionary _defaultLanguage;

        /// <summary>
        /// Keys are CultureInfo.Name values such as "en-US"; only the first file found for a
        /// culture is kept.
        /// </summary>
        static Dictionary<string, ResourceDictionary> _allLanguageResource;


        public static string CurrentLanguage;

      

        /// <summary>
        /// Order matters: the default dictionary must exist before _currentLanguage is set to it.
        /// Application.Current is dereferenced, so the class must first be touched while a WPF
        /// Application is running.
        /// </summary>
        static LanguageReader()
        {
            _allLanguageResource = new Dictionary<string, ResourceDictionary>();
            CurrentLanguage = "en-US";
            LoadAllLanguageResource();
            InsertDefaultLanguage();
            _currentLanguage = _defaultLanguage;

        }

        private static void LoadAllLanguageResource()
        {
            // Guard so the folder is scanned only once.
            if (_allLanguageResource.Count > 0) return;

            string fullPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "Languages");
            if (!Directory.Exists(fullPath)) return;
            DirectoryInfo directoryInfo = new DirectoryInfo(fullPath);

            FileInfo[] fileInfo = directoryInfo.GetFiles("*.xaml");
            if (fileInfo == null) return;
            ResourceDictionary res;
            string key;
            CultureInfo culture;
            foreach (FileInfo item in fileInfo)
            {
                res = new ResourceDictionary() { Source = new Uri(item.FullName) };
                key = "LanguageID";
                // Files with no LanguageID entry, or whose ID matches no specific culture, are
                // skipped.
                if (res.Contains(key))
                {
                    culture = GetLanguageByLanguageId(res[key].ToString());
                    if (culture != null && !_allLanguageResource.ContainsKey(culture.Name))
                        _allLanguageResource.Add(culture.Name, res);
                }
            }
        }

        private static void InsertDefaultLanguage()
        {
            _defaultLanguage = new ResourceDictionary() { Source = new Uri("JALREVAN.Language;component/Languages/english.xaml", UriKind.RelativeOrAbsolute) };
            Application.Current.Resources.MergedDictionaries.Insert(0, _defaultLanguage);

        }

        public static void Load(string culture)
        {
            if (!_allLanguageResource.ContainsKey(culture)) return;
            // The default dictionary is never removed, so it stays at index 0 as the fallback for
            // every later language.
            if (_currentLanguage != null && _currentLanguage != _defaultLanguage && Application.Current.Resources.MergedDictionaries.Contains(_currentLanguage))
                Application.Current.Resources.MergedDictionaries.Remove(_currentLanguage);
            _currentLanguage = _allLanguageResource[culture];
            // Added last so its keys take precedence over dictionaries merged earlier.
            Application.Current.Resources.MergedDictionaries.Add(_currentLanguage);
            CurrentLanguage = culture;
        }

        public static void LoadResource(string fileName)
        {
            if (File.Exists(fileName))
            {
                using (FileStream stream = File.OpenRead(fileName))
                {
                    // The file is parsed as loose XAML at run time and merged after any existing
                    // dictionaries, without replacing them.
                    Object obj = XamlReader.Load(stream);
                    ResourceDictionary res = obj as ResourceDictionary;
                    Application.Current.Resources.MergedDictionaries.Add(res);

                }
            }
        }

        public static void LoadDefaultResource()
        {
            LoadResource(RESOURCE_FILE);
        }

        public static string GetValue(string key)
        {
            // A null or empty key and a missing value both yield an empty string rather than null.
            if (string.IsNullOrEmpty(key)) return string.Empty;
            Object val = GetValue((Object)key);
            if (val == null) return string.Empty;
            return val.ToString();
        }

        public static Object GetValue(object key)
        {
            if (key == null) return null;
            // A missing key gives null from the ResourceDictionary indexer, which triggers the
            // fallback to the English dictionary.
            Object val = _currentLanguage[key];
            if (val == null)
            {
                val = _defaultLanguage[key];
            }
            return val;
        }


        public static T GetValue<T>(object key)
        {
            if (key == null) return default(T);
            Object val = GetValue(key);
            if (val == null) return default(T);
            // A stored value of another type throws InvalidCastException here, while a missing
            // value gives default(T).
            return (T)val;
        }

        public static bool ContainsKey(string key)
        {
            return ContainsKey((object)key);
        }

        public static bool ContainsKey(object key)
        {
            // True when either dictionary has the key, which matches the fallback that GetValue
            // uses.
            return _currentLanguage.Contains(key) || _defaultLanguage.Contains(key);
        }

        private static bool CheckLanguageName(string languageName)
        {
            // The path is relative to the current working directory, and the match is a substring
            // test on the full file path.
            string[] languageFilePath = Directory.GetFiles(LANGUAGE_PATH);
            foreach (string filePath in languageFilePath)
            {
                if (filePath.Contains(languageName))
                    return true;
            }
            return false;

        }

        public static CultureInfo GetLanguageByLanguageId(string languageID)
        {
            CultureInfo[] culture = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            foreach (CultureInfo item in culture)
            {
                // The ID is compared with the decimal LCID text, so "1033" selects en-US; the
                // first specific culture with that LCID is returned.
                if (string.Compare(item.LCID.ToString(), languageID) == 0)
                    return item;

            }
            return null;
        }
    }

    [Localizability(LocalizationCategory.NeverLocalize)]
    [MarkupExtensionReturnType(typeof(Object))]
    public class ResourceExtension : MarkupExtension
    {
        public ResourceExtension()
            : base()
        {

        }

        public ResourceExtension(Object key)
        {
            Key = key;
        }

        [ConstructorArgument("Key")]
        public Object Key { get; set; }


        /// <summary>
        /// The value is resolved once, when the XAML is parsed, so elements already built do not
        /// pick up a later Load call.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return LanguageReader.GetValue(Key);
        }
    }
}
