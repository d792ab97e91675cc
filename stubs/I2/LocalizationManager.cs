// Stands in for I2 Localization's LocalizationManager: English translations of terms from Resources/I2/Terms.csv.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, string> _terms;

        /// <summary>The term's translation, or null when the term is unknown.</summary>
        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true)
        {
            // This stub reads only the English column of a CSV file beside the app and ignores the
            // RTL arguments. I2 Localization translates from its language sources into the current
            // language. If the file is missing here, every term gives null.
            _terms ??= Load(Path.Combine(AppContext.BaseDirectory, "Resources", "I2", "Terms.csv"));
            return Term != null && _terms.TryGetValue(Term, out string translation) ? translation : null;
        }

        /// <summary>Reads `term,English` rows after the header; fields may be quoted ("" inside quotes is a quote).</summary>
        private static Dictionary<string, string> Load(string path)
        {
            var terms = new Dictionary<string, string>();
            if (!File.Exists(path))
            {
                return terms;
            }
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, header = true;
            string text = File.ReadAllText(path) + "\n";
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') field.Append(text[++i]);
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\n')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    if (!header && row.Count > 1 && row[0].Length > 0) terms[row[0]] = row[1];
                    header = false;
                    row.Clear();
                }
                else if (c != '\r') field.Append(c);
            }
            return terms;
        }
    }
}
