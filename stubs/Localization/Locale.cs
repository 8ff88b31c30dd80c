// Stand-in for Localization's Locale and the available-locales provider (UnityEngine.Localization):
// a language known by its code ("en", "zh-CN"), and the list of the project's locales in order.
using System.Collections.Generic;

namespace UnityEngine.Localization
{
    public class Locale
    {
        internal Locale(string code)
        {
            name = code;
        }

        public string name { get; }

        public override string ToString() => name;
    }

    public class LocalesProvider
    {
        internal LocalesProvider(IEnumerable<Locale> locales)
        {
            Locales = new List<Locale>(locales);
        }

        public List<Locale> Locales { get; }
    }
}
