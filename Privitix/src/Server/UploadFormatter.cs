using System;

namespace Garsatra.Server
{
	/// <summary>
	/// Builds the remote path and the public link of an upload from the user's host settings.
	/// </summary>
	static class UploadFormatter
	{
		/// <summary>
		/// The folder, one "/", the name and, when given, "." and the extension. An empty folder
		/// leaves the file in the login folder.
		/// </summary>
		public static string FormatSFTPPath(string folder, string fileName, string extension = null)
		{
			return Join(folder, WithExtension(fileName, extension));
		}

		/// <summary>
		/// The base URL, one "/", and the name with its extension, escaped for a link segment by
		/// segment, so that a folder in the name keeps its "/".
		/// </summary>
		public static string FormatBaseUrl(string baseUrl, string fileName, string extension = null)
		{
			return Join(baseUrl, string.Join("/", Array.ConvertAll(WithExtension(fileName, extension).Split('/'), Uri.EscapeDataString)));
		}

		/// <summary>
		/// The bare host name: "sftp://files.example/home" gives "files.example".
		/// </summary>
		public static string PrepareSFTPHostName(string host)
		{
			host = (host ?? string.Empty).Trim();
			int scheme = host.IndexOf("://", StringComparison.Ordinal);
			if (scheme >= 0)
				host = host.Substring(scheme + 3);
			int slash = host.IndexOf('/');
			return slash >= 0 ? host.Substring(0, slash) : host;
		}

		private static string WithExtension(string fileName, string extension)
		{
			return string.IsNullOrEmpty(extension) ? fileName : fileName + "." + extension;
		}

		private static string Join(string head, string tail)
		{
			if (string.IsNullOrEmpty(head))
				return tail;
			return head.EndsWith("/") ? head + tail : head + "/" + tail;
		}
	}
}
