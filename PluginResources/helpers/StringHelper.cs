/*
 * Upper-cases the first character of a string, e.g. "abc" becomes "Abc".
 */
using System;

namespace PluginResources.helpers
{
    internal static class StringHelper
    {
        /*
         *  Capitalizes the first letter of a string.
         */
        internal static string CapitalizeFirstLetter(string str)
        {
            // Null, empty and whitespace-only input all return an empty string.
            if (!string.IsNullOrWhiteSpace(str))
            {
                return char.ToUpper(str[0]) + str.Substring(1);
            }

            return string.Empty;
        }
    }
}
