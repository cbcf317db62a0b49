/*
 * Fetches an image over HTTP and decodes it into a frozen BitmapSource. It follows 301 and 302
 * redirects itself and clears the same Uri flag bits by reflection before each hop. LoadPicture
 * returns null once the redirect budget is spent. Error statuses come out as exceptions from
 * GetResponse.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Media.Imaging;

using Garsatra.Logs;


namespace Garsatra.Server
{
    
    public class PictureDownloader
    {
        
        protected string url;
        /// <summary>
        /// Lowered before every request and never reset, so at most nine requests are made over the
        /// life of the instance.
        /// </summary>
        private int limitRedirects = 10;

        public PictureDownloader(string theUrl)
        {
            
            this.url = theUrl;
        }

        public BitmapSource LoadPicture()
        {
            
            return this.ImplementRequest(url);
        }

        private static void ChangeEscape(Uri uri)
        {
            try
            {
                var aUri = typeof(Uri);

                var aFlags = aUri.GetField("m_Flags", BindingFlags.Instance | BindingFlags.NonPublic);

                var uriPath = uri.PathAndQuery; // match EscapedCheck

                var aFlagsValue = (ulong)aFlags.GetValue(uri);

                // Clears the 0x30 bits in the private flags of this Uri instance; if reflection
                // fails, this is logged and the request goes ahead.
                aFlagsValue &= ~(0x30ul);
                aFlags.SetValue(uri, aFlagsValue);
            }
            catch (Exception e)
            {

                Logger.Instance.WriteExceptionToLog("PictureDownloader.ChangeEscape", e);
            }

        }

        private BitmapSource ImplementRequest(string address)
        {
            limitRedirects--;
            if (limitRedirects == 0)
            {
                // Too many redirects
                return null;
            }
            Uri uri = new Uri(address);
            ChangeEscape(uri);

            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.ContentLength = 0;
            request.AllowAutoRedirect = false;

            HttpWebResponse resp = (HttpWebResponse)request.GetResponse();
            if (resp.StatusCode == HttpStatusCode.Found || resp.StatusCode == HttpStatusCode.MovedPermanently)
            {
                var newUri = resp.Headers[HttpResponseHeader.Location];
                resp.Close();
                return ImplementRequest(newUri);
            }
            else
            {
                Stream stream = resp.GetResponseStream();
                // The whole body is copied into memory 16 KiB at a time, so the decoder reads a
                // seekable copy rather than the network stream.
                byte[] buffer = new byte[16384];

                BitmapImage img = new BitmapImage();
                using (MemoryStream ms = new MemoryStream())
                {
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, read);
                    }
                    // Rewinds so decoding starts at the first byte; left at the end, the decoder
                    // would find no data.
                    ms.Seek(0, SeekOrigin.Begin);
                    img.BeginInit();
                    // OnLoad makes EndInit decode the whole image at once, which lets the
                    // MemoryStream be disposed when the using block ends.
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.StreamSource = ms;
                    img.EndInit();
                    // Frozen, so the editor can show it on the UI thread.
                    img.Freeze();
                }
                resp.Close();

                return img;

            }
        }

    }
}
