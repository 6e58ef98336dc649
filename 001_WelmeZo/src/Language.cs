/*
 * Converts between SupportedLanguages and two-letter culture codes, keeping the current language
 * only in the thread culture. Setting a language installs the culture for both formatting and UI
 * on the calling thread. It also installs it as the default for threads that set none. Reading
 * maps the calling thread's CurrentCulture name back by prefix.
 */
using System;
using System.Globalization;
using System.Threading;

namespace WelmeZo
{
    public static class Language
    {
        public static SupportedLanguages CurrentLanguage
        {
            get
            {
                // Reads only the calling thread's CurrentCulture, not the UI culture or the
                // process defaults.
                var result = CodeToLanguage(Thread.CurrentThread.CurrentCulture);
                return result;
            }
            set
            {
                var code = LanguageToCode(value);

                // The defaults cover threads that have not set their own culture; the next two
                // lines change the calling thread directly.
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(code);
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(code);

                Thread.CurrentThread.CurrentCulture = new CultureInfo(code);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(code);
            }
        }

        /// <summary>
        /// Round-trips through CurrentLanguage: a thread culture of "de-AT" gives "de", while
        /// "fr-FR" falls back to "en".
        /// </summary>
        public static string CurrentLanguageCode
        {
            get
            {
                return LanguageToCode(CurrentLanguage);
            }
        }


        private static string LanguageToCode(SupportedLanguages language)
        {
            string code = "en";

            switch (language)
            {
                case SupportedLanguages.English:
                    code = "en";
                    break;
                case SupportedLanguages.German:
                    code = "de";
                    break;
                case SupportedLanguages.Hungarian:
                    code = "hu";
                    break;
                default:
                    code = "en";
                    break;
            }

            return code;
        }



        /// <summary>
        /// Matches by ordinal prefix of the culture name, so "hu-HU" gives Hungarian and any
        /// unlisted language gives English.
        /// </summary>
        private static SupportedLanguages CodeToLanguage(CultureInfo info)
        {
            if (info.Name.StartsWith("en", StringComparison.Ordinal))
            {
                return SupportedLanguages.English;
            }
            if (info.Name.StartsWith("de", StringComparison.Ordinal))
            {
                return SupportedLanguages.German;
            }
            if (info.Name.StartsWith("hu", StringComparison.Ordinal))
            {
                return SupportedLanguages.Hungarian;
            }

            return SupportedLanguages.English;
        }
    }
}
