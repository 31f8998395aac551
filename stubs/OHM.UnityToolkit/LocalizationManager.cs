// Replacement for the studio toolkit's LocalizationManager: a serialized key/text table.
using System;
using System.Collections.Generic;

namespace OHM.UnityToolkit.Localization
{
    [Serializable]
    public class LocalizedText
    {
        public string key;
        public string text;
    }

    public class LocalizationManager : UniqueInstance<LocalizationManager>
    {
        public List<LocalizedText> texts = new List<LocalizedText>();

        /// <summary>The text for the key, or the key itself when the table has none.</summary>
        public string Localize(string key)
        {
            var entry = texts.Find(t => t.key == key);
            return entry != null ? entry.text : key;
        }
    }
}
