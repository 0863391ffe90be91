/*
 * Formats an exception as XML text and removes invalid characters from strings.
 */
using System;

namespace WelriVio.Utility
{
    public interface IXmlHelper
    {
        string FormatXml(Exception ex, bool indent, bool stackTrace);
        string RemoveInvalidChars(string input);
    }
}
