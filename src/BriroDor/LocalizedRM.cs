using System;
using System.IO;

namespace BriroDor
{
    /// <summary>
    /// The program's texts by number, from the table Resources/Strings/LANGUAGE.txt: one
    /// "number=text" line each. A language without a table falls back to en-US.
    /// </summary>
    internal static class LocalizedRM
    {
        private const string DEFAULT_LANGUAGE = "en-US";

        public static string[] Strings = read(DEFAULT_LANGUAGE);

        /// <summary>
        /// Must run before the first window is built: several classes copy their texts once.
        /// </summary>
        public static void Load(string sLanguage)
        {
            Strings = read(sLanguage) ?? read(DEFAULT_LANGUAGE);
        }

        private static string[] read(string sLanguage)
        {
            Stream stream = typeof(SystemTray).Assembly.GetManifestResourceStream("BriroDor.Resources.Strings." + sLanguage + ".txt");
            if (stream == null)
                return null;

            string[] saLines;
            using (StreamReader reader = new StreamReader(stream))
            {
                saLines = reader.ReadToEnd().Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            string[] saStrings = new string[saLines.Length];
            foreach (string sLine in saLines)
            {
                int iSeparator = sLine.IndexOf('=');
                int iIndex = int.Parse(sLine.Substring(0, iSeparator));
                if (iIndex >= saStrings.Length)
                    Array.Resize(ref saStrings, iIndex + 1);
                saStrings[iIndex] = sLine.Substring(iSeparator + 1);
            }
            return saStrings;
        }
    }
}
