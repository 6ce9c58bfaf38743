/*
 * Exposes a ResourceReader's entries as a lazy sequence; nothing is read until enumeration starts,
 * so the reader must stay open until then.
 */
using System.Collections;
using System.Collections.Generic;

namespace Expressions
{
    public static class ExtensionMethods
    {
        public static IEnumerable<DictionaryEntry> GetDictionaryEntries(this System.Resources.ResourceReader resourceReader)
        {
            IDictionaryEnumerator enumerator = resourceReader.GetEnumerator();
            while (enumerator.MoveNext())
                yield return enumerator.Entry;
        }
    }
}
