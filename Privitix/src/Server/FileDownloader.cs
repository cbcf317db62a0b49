/*
 * Downloads one URL into a file named by the caller, inside a Downloads folder under the user's
 * Personal folder, and follows 302 redirects itself. LoadFile starts the recursive
 * ImplementRequest. Before each request, ImplementRequest clears two bits in the private flags of
 * the Uri by reflection. LoadFile hands back the saved path, or an empty string once the redirect
 * budget runs out.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;

using Garsatra.Logs;


namespace Garsatra.Server
{

    internal class FileDownloader
    {

        protected string url;
        protected string name;
        /// <summary>
        /// Lowered before every request and never reset, so the budget covers the whole life of the
        /// instance: the tenth call sees 0 and stops, so at most nine requests are sent.
        /// </summary>
        private int limitRedirects = 10;


        public FileDownloader(string theUrl, string theName)
        {

            this.url = theUrl;
            this.name = theName;
        }

        public void LoadFile(out string filePath)
        {
            this.ImplementRequest(url, out filePath);
        }

        private static void ChangeEscape(Uri uri)
        {
            try
            {
                var aUri = typeof(Uri);

                var aFlags = aUri.GetField("m_Flags", BindingFlags.Instance | BindingFlags.NonPublic);

                var uriPath = uri.PathAndQuery; // match EscapedCheck

                var aFlagsValue = (ulong)aFlags.GetValue(uri);

                // Clears the 0x30 bits in the flags read above and writes them back into this same
                // Uri instance, which WebRequest.Create receives next; a reflection failure is
                // only logged.
                aFlagsValue &= ~(0x30ul);
                aFlags.SetValue(uri, aFlagsValue);
            }
            catch (Exception e)
            {

                Logger.Instance.WriteExceptionToLog("FileDownloader.ChangeEscape", e);
            }

        }

        private void ImplementRequest(string address, out string filePath)
        {
            filePath = string.Empty;
            limitRedirects--;
            if (limitRedirects == 0)
            {
                // Too many redirects
                return;
            }
            Uri uri = new Uri(address);
            ChangeEscape(uri);

            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.ContentLength = 0;
            // Redirects are followed below so that each hop gets the flag change and counts
            // against limitRedirects; only 302 Found is followed, and error statuses make
            // GetResponse throw, uncaught here.
            request.AllowAutoRedirect = false;

            HttpWebResponse resp = (HttpWebResponse)request.GetResponse();
            if (resp.StatusCode == HttpStatusCode.Found)
            {
                var newUri = resp.Headers[HttpResponseHeader.Location];
                resp.Close();
                ImplementRequest(newUri, out filePath);
            }
            else
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Downloads");

                if (!Directory.Exists(folder)) { Directory.CreateDirectory(folder); }

                // FileMode.Create below overwrites any existing file of that name.
                folder = Path.Combine(folder, name);

                Stream stream = resp.GetResponseStream();
                byte[] buffer = new byte[1024];

                using (var fs = new FileStream(folder, FileMode.Create))
                {
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fs.Write(buffer, 0, read);
                    }
                }
                resp.Close();
                filePath = folder;


            }
        }

    }
}
