// Stand-in for Penmap's translation table (Brimeto.Penmap.Core.Utils): English text of the ids the elements ask for.
using System.Collections.Generic;
using Brimeto.Penmap.Core.Utils.Interfaces;

namespace Brimeto.Penmap.Core.Utils
{
    public class TranslationManager : ITranslationManager
    {
        private static readonly Dictionary<string, string> translations = new Dictionary<string, string>
        {
            { "NotApplicable", "Not applicable" },
            { "unknownValue", "<unknown>" },
        };

        /// <summary>
        /// An id without a translation comes back unchanged.
        /// </summary>
        public string GetTranslationFromId(string id)
        {
            return translations.TryGetValue(id, out string text) ? text : id;
        }
    }
}
