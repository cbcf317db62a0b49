using System.Web;

namespace Garsatra.Transport
{
    static class Mimes
    {
        /// <summary>
        /// The MIME type for an extension without its dot, "application/octet-stream" when unknown.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            return MimeMapping.GetMimeMapping("file." + extension);
        }
    }
}
