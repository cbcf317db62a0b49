/*
 * Applies the application's proxy settings to an outgoing HttpWebRequest. With the proxy off, the
 * request connects directly. With the default proxy chosen, the request's proxy is left untouched.
 * Otherwise, either the request's own proxy for the address or an explicit host and port gets the
 * stored user name and the decrypted password.
 */
using System;
using System.Net;
using Garsatra.AppSettings;

namespace Garsatra.Transport
{
    class StandardHttpSettings : IHttpSettings
    {
        #region Construction
        public void ApplySettings(String address, ref HttpWebRequest request)
        {
            if (SettingsManager.Instance.UseProxy)
            {
                if (!SettingsManager.Instance.Proxy_UseDefault)
                {
                    // With both fields empty, the proxy the request already resolves for this
                    // address is reused and only credentials are added. A port that does not parse
                    // as an integer leaves the request unchanged.
                    if (string.IsNullOrEmpty(SettingsManager.Instance.Proxy_Host) && string.IsNullOrEmpty(SettingsManager.Instance.Proxy_Port))
                    {
                        var nc = new NetworkCredential(SettingsManager.Instance.ProxyUsername, DataProtector.Decrypt(SettingsManager.Instance.ProxyPassword));
                        Uri proxyAddress = request.Proxy.GetProxy(new Uri(address));

                        // remove https scheme because proxy doesnt support it and will fail to connect
                        if (proxyAddress.AbsoluteUri.StartsWith("https"))
                        {
                            proxyAddress = new Uri(proxyAddress.AbsoluteUri.Replace("https", "http"));
                        }

                        request.Proxy = new WebProxy(proxyAddress, true, null, nc);
                    }
                    else if (int.TryParse(SettingsManager.Instance.Proxy_Port, out var port))
                    {
                        var proxy = new WebProxy(SettingsManager.Instance.Proxy_Host, port);
                        var nc = new NetworkCredential(SettingsManager.Instance.ProxyUsername, DataProtector.Decrypt(SettingsManager.Instance.ProxyPassword));
                        proxy.Credentials = nc;
                        request.Proxy = proxy;
                    }
                }
            }
            else
            {
                request.Proxy = null;
            }
        }
        #endregion
    }
}
