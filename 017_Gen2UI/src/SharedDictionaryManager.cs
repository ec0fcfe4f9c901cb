/*
 * Lazily loads the Gen2Styles.xaml resource dictionary from the Gen2UI assembly on first access
 * and returns that same instance to every later caller.
 */
using System;
using System.Windows;

namespace Gen2UI
{
    internal static class SharedDictionaryManager
    {
        private static ResourceDictionary _sharedDictionary;

        internal static ResourceDictionary SharedDictionary
        {
            get
            {
                // The load runs only while the cached field is null, so every later access shares
                // one dictionary and the resources it holds.
                if (_sharedDictionary == null)
                {
                    // Build the URI to the structure in the following format:
                    // [prefix][assembly];[version];[architecture];[Component/]path[filename]
                    Uri dictUri = new Uri(@"/Gen2UI;component/Gen2Styles.xaml", UriKind.Relative);
                    _sharedDictionary = (ResourceDictionary)Application.LoadComponent(dictUri);
                }
                return _sharedDictionary;
            }
        }
    }
}
