using Uri = global::System.Uri;
using UriKind = global::System.UriKind;

namespace QUADARIO.EikonDM.Tools.System
{
    /// <summary>
    /// Tells a web address (http or https) from a file path.
    /// </summary>
    internal static class UriHelper
    {
        public static bool IsPathHttpOrHttps(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public static bool IsPathHttpOrHttps(string path, out Uri uri)
        {
            return Uri.TryCreate(path, UriKind.Absolute, out uri) && IsPathHttpOrHttps(uri);
        }
    }
}
