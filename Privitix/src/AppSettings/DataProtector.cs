using System;
using System.Security.Cryptography;
using System.Text;
using Garsatra.Logs;

namespace Garsatra.AppSettings
{
    /// <summary>
    /// Encrypts the stored secrets (token, passwords, S3 keys) for the current Windows user, as one
    /// base64 line that survives restarts and fits the settings file.
    /// </summary>
    public static class DataProtector
    {
        public static string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            try
            {
                byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser);
                return Convert.ToBase64String(data);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("DataProtector.Encrypt", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Empty or null gives an empty string, as does a text that this user did not encrypt.
        /// </summary>
        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("DataProtector.Decrypt", ex);
                return string.Empty;
            }
        }
    }
}
