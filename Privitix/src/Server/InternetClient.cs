/*
 * Wraps one WebClient and, before each download, points its proxy at what the application settings
 * ask for. DownloadFile and DownloadData both call SetUpProxy first, so a settings change takes
 * effect on the next download. Disposing the instance disposes the WebClient.
 */
using System;
using Garsatra.Logs;
using System.Net;
using Garsatra.AppSettings;

namespace Garsatra.Server
{
    class InternetClient : IDisposable
    {
        WebClient client;

        public InternetClient()
        {
            client = new WebClient();
        }

        public void Dispose()
        {
            client.Dispose();
        }

        public void DownloadFile(string address, string fileName)
        {
            SetUpProxy(address);
            client.DownloadFile(address, fileName);
        }

        protected void SetUpProxy(string uri)
        {
            try
            {
                // When proxying is off or the system default is chosen, nothing changes and the
                // client keeps its current proxy.
                if (AppSettings.SettingsManager.Instance.UseProxy && !AppSettings.SettingsManager.Instance.Proxy_UseDefault)
                {
                    if (string.IsNullOrEmpty(AppSettings.SettingsManager.Instance.Proxy_Host) && string.IsNullOrEmpty(AppSettings.SettingsManager.Instance.Proxy_Port))
                    {
                        var credentials = new NetworkCredential(AppSettings.SettingsManager.Instance.ProxyUsername, DataProtector.Decrypt(AppSettings.SettingsManager.Instance.ProxyPassword));
                        var defaultProxy = client.Proxy.GetProxy(new Uri(uri));

                        if (defaultProxy.AbsoluteUri.StartsWith("https")) defaultProxy = new Uri(defaultProxy.AbsoluteUri.Replace("https", "http"));

                        client.Proxy = new WebProxy(defaultProxy, true, null, credentials);
                    }
                    else
                    {
                        int port = 0;

                        // A port that does not parse as an int leaves the proxy unchanged.
                        if (int.TryParse(AppSettings.SettingsManager.Instance.Proxy_Port, out port))
                        {

                            WebProxy webProxy = new WebProxy(AppSettings.SettingsManager.Instance.Proxy_Host, port);
                            NetworkCredential credentials = new NetworkCredential(AppSettings.SettingsManager.Instance.ProxyUsername, DataProtector.Decrypt(AppSettings.SettingsManager.Instance.ProxyPassword));

                            webProxy.Credentials = credentials;
                            client.Proxy = webProxy;
                        }
                    }

                }
            }
            catch (Exception ex)
            {

                // Failures are logged and swallowed, so the download still runs with whatever
                // proxy was set before.
                Logger.Instance.WriteExceptionToLog("Client proxy setup", ex);
            }

        }

        public byte[] DownloadData(string address)
        {
            SetUpProxy(address);
            return client.DownloadData(address);
        }
    }
}
