/*
 * Holds process-wide localization state. Initialize stores the settings object, the Language
 * property reads and writes the language through it, and translations come from per-language
 * Slovnik instances cached in a static dictionary. Initialize must run before Language can be set;
 * until then Language reports the default and text passes through untranslated.
 */
using System;
using System.Collections.Generic;

namespace Galtenex.Common
{
    public static class Localization
    {
        public static readonly string DefaultLanguage = "CZ";
        public static bool IsSupported => settings != null;

        private static Dictionary<string, Slovnik> slovniky = null;
        private static ILocalizationSettings settings = null;

        public static string Language
        {
            get
            {
                if (IsSupported)
                {
                    return settings.Language;
                }
                else
                {
                    return DefaultLanguage;
                }
            }
            set
            {
                // A null value is ignored silently, and setting the current language again does
                // nothing.
                if (value != null)
                {
                    if (!IsSupported)
                    {
                        throw new NotSupportedException("Cannot set language, localization settings is not supported");
                    }
                    if (value != settings.Language)
                    {
                        settings.Language = value;
                        // The default language needs no dictionary; any other is loaded from the
                        // settings folder once and reused on later switches.
                        if (value != DefaultLanguage)
                        {
                            if (slovniky == null)
                            {
                                slovniky = new Dictionary<string, Slovnik>();
                            }
                            if (!slovniky.ContainsKey(value))
                            {
                                slovniky.Add(value, new Slovnik(settings.SlovnikyFolder, value));
                            }
                        }
                    }
                }
            }
        }

        public static void Initialize(ILocalizationSettings localizationSettings)
        {
            settings = localizationSettings;
        }

        public static string TranslateText(string text)
        {
            if (slovniky != null)
            {
                // Text is returned unchanged while no dictionary has ever been loaded or the
                // default language is active.
                if (Language != DefaultLanguage)
                {
                    return slovniky[Language].TranslateText(text);
                }
            }
            return text;
        }

        public static string TranslateMessage(string format, params object[] args)
        {
            return string.Format(TranslateText(format), args);
        }

        public static string FormatPlural(int count, string singular, string plural)
        {
            // Only counts above one take the plural, so 0, 1 and negative counts all give the
            // singular.
            return (count > 1) ? plural : singular;
        }
    }

}
