/*
 * Keeps a process-wide list of interface languages and tracks which one is selected. The static
 * constructor builds an English reference entry and selects it. LoadList rebuilds the list from
 * that entry plus application subfolders named after known cultures. Selecting a language by
 * object or by id falls back to English when the choice is not in the list, then sets the current
 * thread's UI culture. Selection searches the list that LoadList fills, so LoadList should run
 * before any selection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System;
using System.Windows.Forms;

namespace Mars.Common.Tools
{
    /// <summary>
    /// Provides languages services.
    /// </summary>
    public static class Languages
    {
        /// <summary>
        /// Built once from the "en" culture; every list rebuild puts this same instance first.
        /// </summary>
        private static readonly Language eng; // reference language
        private static readonly List<Language> languages = new List<Language>();
        /// <summary>
        /// Holds the instance found in the list, not the one the caller passed in.
        /// </summary>
        private static Language selected;

        static Languages()
        {
            // if no special language found initialize it with english one.
            CultureInfo defaultCi = CultureInfo.GetCultureInfo("en");

            eng = new Language(defaultCi.Name, defaultCi.NativeName, defaultCi.EnglishName);

            selected = eng;
        }

        /// <summary>
        /// Initialize collection of languages
        /// </summary>
        /// <remarks>
        /// First level folders in the application folder whose names are known cultures are considered to be language folders.
        /// </remarks>
        public static void LoadList()
        {
            // Folders listed here are skipped even if their names match a culture.
            List<string> notLangDirs = new List<string> { "images" }; // possible another dirs that is known outside of classes

            // Only the first level of folders under the startup folder is scanned.
            string[] dirs = Directory.GetDirectories(Application.StartupPath);

            // Clearing before re-adding the reference entry keeps repeated calls from piling up
            // duplicates.
            languages.Clear();
            languages.Add(eng); // always add reference language

            CultureInfo[] knownCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);

            // Folder names are lowercased and must equal a known culture name exactly; for example
            // "De" becomes "de" and matches. An "en" folder is dropped because the reference entry
            // already has that id.
            IEnumerable<Language> languagesFromDirs =
                dirs.Select(path => new DirectoryInfo(path).Name.ToLowerInvariant())
                    .Where(name => !notLangDirs.Contains(name))
                    .Where(name => knownCultures.Any(ci => ci.Name == name))
                    .Select(CultureInfo.GetCultureInfo)
                    .Select(ci => new Language(ci.Name, ci.NativeName, ci.EnglishName))
                    .Where(language => !languages.Contains(language));

            languages.AddRange(languagesFromDirs);
        }

        /// <summary>
        /// Returns a copy, so changes to the array leave the stored list alone.
        /// </summary>
        public static Language[] GetList()
        {
            return languages.ToArray();
        }

        public static string SelectedId
        {
            get
            {
                return selected.Id;
            }
            set
            {
                // An unknown id finds nothing and yields null; the SelectedLanguage setter treats
                // null as absent and falls back to English.
                SelectedLanguage = languages.Find(x => x.Id == value);
            }
        }

        public static Language SelectedLanguage
        {
            get
            {
                return selected;
            }
            set
            {
                // A Language counts as present when its id matches an entry, because equality
                // compares ids only.
                string id = languages.Contains(value)
                                ? value.Id
                                : eng.Id;

                // Stores the list's own instance for that id, not the passed object.
                selected = languages.Find(x => x.Id == id);
                // The thread's UI culture changes as soon as the selection is set.
                AdjustCurrentThreadCulture();
            }
        }

        public static void AdjustCurrentThreadCulture()
        {
            // Builds a culture from the stored id, e.g. "de", and applies it to the calling thread
            // only.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(SelectedId);
        }

        // Culture descriptor structure
        [Localizable(false)]
        public class Language : IEquatable<Language>
        {
            private readonly string id; // language ID
            private readonly string englishName;
            private readonly string name; // native name

            /// <summary>
            /// Display text: for native "deutsch" and English "German" this gives "Deutsch
            /// (German)", while English shows just "English".
            /// </summary>
            private string Name
            {
                get
                {
                    var sb = new StringBuilder(name);
                    if (id != "en")
                        sb.AppendFormat(" ({0})", englishName);
                    return sb.ToString();
                }
            }

            public string Id
            {
                get
                {
                    return id;
                }
            }

            /// <summary>
            /// Only the first character is uppercased, so "français" becomes "Français"; null or
            /// empty input gives an empty string.
            /// </summary>
            private static string UppercaseFirst(string s)
            {
                // Check for empty string.
                if (string.IsNullOrEmpty(s))
                {
                    return string.Empty;
                }
                // Return char and concat substring.
                char[] a = s.ToCharArray();
                a[0] = char.ToUpper(a[0]);
                return new string(a);
            }

            public Language(string id, string name, string englishName)
            {
                this.id = id;
                this.name = UppercaseFirst(name);
                this.englishName = UppercaseFirst(englishName);
            }

            /// <summary>
            /// Two languages are equal when their ids match, whatever their names.
            /// </summary>
            public bool Equals(Language other)
            {
                if (ReferenceEquals(other, null)) return false;
                if (ReferenceEquals(this, other)) return true;
                return Equals(other.id, id);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(obj, null)) return false;
                if (ReferenceEquals(this, obj)) return true;
                // The exact type check means an instance of a derived class never equals a
                // Language.
                if (obj.GetType() != typeof(Language)) return false;
                return Equals((Language)obj);
            }

            /// <summary>
            /// The hash comes from the id alone, matching Equals so hashed lookups stay consistent.
            /// </summary>
            public override int GetHashCode()
            {
                return id != null ? id.GetHashCode() : 0;
            }

            public static bool operator ==(Language left, Language right)
            {
                // The static object.Equals handles a null on either side before calling the
                // override.
                return Equals(left, right);
            }

            public static bool operator !=(Language left, Language right)
            {
                return !Equals(left, right);
            }

            public override string ToString()
            {
                return Name;
            }
        }

    }
}
