// Stand-in for the I2 Localization asset (not the library): English texts of the terms from Resources/I2Languages.csv in the application's folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, string> terms;

        public static string GetTranslation(string term)
        {
            if (terms == null)
            {
                terms = new Dictionary<string, string>();
                string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv"));
                // The first line is the header Term,English.
                for (int i = 1; i < lines.Length; i++)
                {
                    int comma = lines[i].IndexOf(',');
                    if (comma > 0)
                    {
                        terms[lines[i].Substring(0, comma)] = lines[i].Substring(comma + 1);
                    }
                }
            }

            string text;
            return terms.TryGetValue(term, out text) ? text : term;
        }
    }
}
