/*
 * Loads a Czech-to-target translation table from a pipe-separated text file once, in the
 * constructor, and answers lookups from it, returning the input unchanged when no translation
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Galtenex.Common
{
    public class Slovnik
    {
        private Dictionary<string, string> _slovnik;

        public Slovnik(string folder, string code)
        {
            // A missing file or folder makes File.ReadAllLines throw here, so construction fails.
            LoadFile(ref _slovnik, Path.Combine(folder, "Resources", "Translate", string.Format("SLOVNIK_CZ_{0}.txt", code)));
        }

        private void LoadFile(ref Dictionary<string, string> slovnik, string filePath)
        {
            slovnik = new Dictionary<string, string>();
            foreach (var line in File.ReadAllLines(filePath))
            {
                // Each line is key|translation, and fields after the second are ignored. A
                // duplicate key keeps its first entry, and a key with an empty or absent
                // translation is logged and left out.
                var radek = line.Split('|');
                if (!slovnik.ContainsKey(radek[0]))
                {
                    if (radek.Length > 1 && !string.IsNullOrEmpty(radek[1]))
                    {
                        slovnik.Add(radek[0], radek[1]);
                    }
                    else
                    {
                        Trace.TraceWarning("Tento text není přeložen: '{0}'", radek[0]);
                    }
                }
                else
                {
                    Trace.TraceError("Tento text již ve slovníku existuje (duplicita): '{0}'", radek[0]);
                }
            }
        }

        public string TranslateText(string text)
        {
            if (_slovnik.ContainsKey(text))
            {
                return _slovnik[text];
            }
            else
            {
                return text;
            }
        }
    }
}
