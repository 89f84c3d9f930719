// Stand-in for SharePoint's SPEncode, the host's API that is not to be had here; the work is
// handed on to the framework.
using System;
using System.Web;

namespace Microsoft.SharePoint.Utilities
{
    public static class SPEncode
    {
        public static string UrlEncode(string text)
        {
            return Uri.EscapeDataString(text);
        }

        // For text put inside a JavaScript string literal.
        public static string ScriptEncode(string text)
        {
            return HttpUtility.JavaScriptStringEncode(text);
        }
    }
}
