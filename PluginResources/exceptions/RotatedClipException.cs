/*
 * Exception type that passes an optional message straight to Exception.
 */
using System;
namespace PluginResources.exceptions
{
    public class RotatedClipException : Exception
    {
        public RotatedClipException(string message = null) : base(message)
        {
        }
    }
}
