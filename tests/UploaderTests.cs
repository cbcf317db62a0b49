/*
 * Exercises the FTP, WebDAV and SFTP uploaders against servers on this machine: FtpStub in this
 * process, an HttpListener from UploadTests.Serve for WebDAV, and an OpenSSH sshd started as a
 * child process. The FTP and WebDAV tests fill the SettingsManager fields of their method, choose
 * it by UploadMethodIndex and get the uploader from UploaderFactory. They then check the stored
 * bytes and paths and the returned links. Each test then breaks one setting, a password or a
 * folder, and expects the connection check or the upload to fail.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Garsatra.AppSettings;
using Garsatra.Files;
using Garsatra.Server;
using Xunit;

namespace Garsatra.Tests
{
	/// The uploaders of the FTP, WebDAV and SFTP methods against servers on this machine.
	public class UploaderTests
	{
		static UploaderTests() { Sandbox.Init(); }

		/// <summary>
		/// The same PNG UploadTests uses.
		/// </summary>
		static readonly byte[] Png = UploadTests.Png;

		[Fact]
		public void FtpUploadsIntoTheFolderAndChecksTheLogin()
		{
			using (var ftp = new FtpStub("me", "pw"))
			{
				SettingsManager.Instance.FTP_host = "127.0.0.1";
				SettingsManager.Instance.FTP_port = ftp.Port.ToString();
				SettingsManager.Instance.FTP_user = "me";
				// Passwords are stored encrypted, as the settings keep them.
				SettingsManager.Instance.FTP_password = DataProtector.Encrypt("pw");
				SettingsManager.Instance.FTP_folder = "/shots/";
				SettingsManager.Instance.FTP_baseURL = "http://files.example/shots";
				// Index 2 is expected to give an FTPUploader, as the next assertion checks.
				SettingsManager.Instance.UploadMethodIndex = 2;
				var uploader = UploaderFactory.GetUploader();
				Assert.IsType<FTPUploader>(uploader);
				Assert.True(FTPUploader.CheckConnection());

				int error; string url, fileUrl; bool modify;
				Assert.Equal(ImplementResult.Success, uploader.Send(Png, new FileTitle("shot", new DateTime(2024, 1, 31, 9, 30, 0)), "png", "png", false, null, out error, out url, out modify));
				// Same title five seconds later: the time in the file name keeps the two uploads
				// apart, giving three stored files.
				Assert.Equal(ImplementResult.Success, uploader.Send(Png, new FileTitle("shot", new DateTime(2024, 1, 31, 9, 30, 5)), "png", "png", false, null, out error, out url, out modify));
				var text = Path.Combine(Sandbox.Root, "report.txt");
				File.WriteAllText(text, "report");
				Assert.Equal(ImplementResult.Success, uploader.SendFile(text, "report.txt", null, out fileUrl));

				Assert.Equal(3, ftp.Files.Count);
				// The time is expected in the stored name with dots between its parts.
				var second = ftp.Files.Keys.Single(k => k.Contains("09.30.05"));
				Assert.StartsWith("/shots/shot", second);
				Assert.Equal(Png, ftp.Files[second]);
				// FTP_baseURL ends with the same /shots as the folder, so the link is the host
				// followed by the stored path.
				Assert.Equal("http://files.example" + second, url);
				Assert.Equal("report", Encoding.UTF8.GetString(ftp.Files["/shots/report.txt"]));
				Assert.Equal("http://files.example/shots/report.txt", fileUrl);

				SettingsManager.Instance.FTP_password = DataProtector.Encrypt("bad");
				Assert.False(FTPUploader.CheckConnection());
				// With the wrong password the check fails and so does the upload.
				Assert.Equal(ImplementResult.Fail, uploader.SendFile(text, "report.txt", null, out fileUrl));
			}
		}

		[Fact]
		public void WebDavUploadsWithPutAndChecksTheFolder()
		{
			var files = new Dictionary<string, byte[]>();
			string address;
			using (UploadTests.Serve(ctx =>
				{
					var body = UploadTests.ReadAll(ctx.Request.InputStream);
					// Anything without the right Basic credentials gets 401 with a challenge, so a
					// client that sends credentials only after a challenge gets one.
					if (ctx.Request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("me:pw")))
					{
						ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"dav\"");
						ctx.Response.StatusCode = 401;
					}
					else if (ctx.Request.HttpMethod == "PROPFIND")
						ctx.Response.StatusCode = ctx.Request.RawUrl == "/dav/shots/" && ctx.Request.Headers["Depth"] == "0" ? 207 : 404;
					else if (ctx.Request.HttpMethod == "PUT")
					{
						// PUT bodies are kept under their raw URL and answered 201 Created.
						files[ctx.Request.RawUrl] = body;
						ctx.Response.StatusCode = 201;
					}
				}, out address))
			{
				SettingsManager.Instance.WebDAV_host = address;
				SettingsManager.Instance.WebDAV_user = "me";
				SettingsManager.Instance.WebDAV_password = DataProtector.Encrypt("pw");
				SettingsManager.Instance.WebDAV_folder = "dav/shots";
				SettingsManager.Instance.WebDAV_baseURL = "http://files.example";
				// Index 3 is expected to give a WebDAVUploader.
				SettingsManager.Instance.UploadMethodIndex = 3;
				var uploader = UploaderFactory.GetUploader();
				Assert.IsType<WebDAVUploader>(uploader);
				Assert.True(WebDAVUploader.CheckConnection());

				int error; string url; bool modify;
				Assert.Equal(ImplementResult.Success, uploader.Send(Png, new FileTitle("shot", new DateTime(2024, 1, 31, 9, 30, 0)), "png", "png", false, null, out error, out url, out modify));
				var stored = files.Keys.Single();
				Assert.StartsWith("/dav/shots/shot", stored);
				Assert.EndsWith(".png", stored);
				Assert.Equal(Png, files[stored]);
				// The link is WebDAV_baseURL plus the file name without the folder part.
				Assert.Equal("http://files.example/" + stored.Substring("/dav/shots/".Length), url);

				SettingsManager.Instance.WebDAV_folder = "dav/missing";
				// A folder PROPFIND does not find must fail the check.
				Assert.False(WebDAVUploader.CheckConnection());
				SettingsManager.Instance.WebDAV_folder = "dav/shots";
				SettingsManager.Instance.WebDAV_password = DataProtector.Encrypt("bad");
				Assert.False(WebDAVUploader.CheckConnection());
				// With the wrong password, every request gets 401, so both the check and the
				// upload fail.
				Assert.Equal(ImplementResult.Fail, uploader.Send(Png, new FileTitle("other", DateTime.Now), "png", "png", false, null, out error, out url, out modify));
			}
		}

		[Fact]
		public void SftpConnectionIsCheckedWithTheKeyAgainstOpenSsh()
		{
			var dir = Path.Combine(Sandbox.Root, "sshd");
			Directory.CreateDirectory(Path.Combine(dir, "shots"));
			// An ed25519 host key and an RSA client key in PEM form, both without a passphrase;
			// the client's public key becomes the only authorized key.
			Run("ssh-keygen", "-q -t ed25519 -N \"\" -f " + dir + "/host");
			Run("ssh-keygen", "-q -t rsa -m PEM -N \"\" -f " + dir + "/client");
			File.Copy(dir + "/client.pub", dir + "/authorized_keys");
			int port = UploadTests.FreePort();
			// sshd listens only on loopback at the free port, with key login only; StrictModes no
			// lets it accept key files under the sandbox whatever their permissions, and +ssh-rsa
			// adds SHA-1 RSA signatures, which OpenSSH otherwise leaves out by default.
			File.WriteAllText(dir + "/config", string.Join("\n", "ListenAddress 127.0.0.1:" + port, "HostKey " + dir + "/host",
				"AuthorizedKeysFile " + dir + "/authorized_keys", "StrictModes no", "UsePAM no", "PasswordAuthentication no",
				"PubkeyAcceptedAlgorithms +ssh-rsa", "PidFile " + dir + "/pid", "Subsystem sftp internal-sftp") + "\n");
			// Run as root, sshd needs its privilege separation folder /run/sshd.
			if (Environment.UserName == "root")
				Directory.CreateDirectory("/run/sshd");
			// -D keeps sshd in the foreground, so the started process is the server itself and
			// Kill stops it.
			using (var sshd = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", "-D -f " + dir + "/config") { UseShellExecute = false }))
			{
				try
				{
					// sshd takes a moment to listen; the check must not start before the port
					// accepts connections.
					WaitForPort(port);
					SettingsManager.Instance.SFTP_host = "127.0.0.1";
					SettingsManager.Instance.SFTP_port = port.ToString();
					// The current user is the one whose key sits in authorized_keys.
					SettingsManager.Instance.SFTP_user = Environment.UserName;
					SettingsManager.Instance.RSAKeyPath = dir + "/client";
					SettingsManager.Instance.SFTP_folder = dir + "/shots";
					Assert.True(SFTPUploader.CheckConnection());
					SettingsManager.Instance.SFTP_folder = dir + "/missing";
					// The check is expected to cover the folder too: a folder that does not exist
					// fails it.
					Assert.False(SFTPUploader.CheckConnection());
				}
				finally
				{
					sshd.Kill();
					sshd.WaitForExit();
				}
			}
		}

		static void WaitForPort(int port)
		{
			// Tries every 100 ms; after 50 failures, about five seconds, the filter no longer
			// holds and the SocketException fails the test.
			for (int i = 0; ; i++)
			{
				try { using (new TcpClient("127.0.0.1", port)) return; }
				catch (SocketException) when (i < 50) { Thread.Sleep(100); }
			}
		}

		static void Run(string file, string args)
		{
			// Waits until ssh-keygen has written its files; the exit code is not checked.
			using (var process = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }))
				process.WaitForExit();
		}

		/// A passive-mode FTP server on a free local port that keeps what is stored in Files.
		sealed class FtpStub : IDisposable
		{
			/// <summary>
			/// Port 0 lets the system choose; Port reads the port it chose.
			/// </summary>
			readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

			public FtpStub(string user, string password)
			{
				listener.Start();
				AsyncCallback next = null;
				next = result =>
				{
					try
					{
						var client = listener.EndAcceptTcpClient(result);
						// The next client is accepted before this one is served.
						listener.BeginAcceptTcpClient(next, null);
						// USER and PASS are compared with "user password" as a whole.
						Serve(client, user + " " + password);
					}
					catch (Exception) { }
				};
				listener.BeginAcceptTcpClient(next, null);
			}

			public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

			void Serve(TcpClient client, string login)
			{
				using (client)
				{
					var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
					var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
					writer.WriteLine("220 ready");
					// Each connection keeps its own user, current folder and data listener.
					string line, user = null, dir = "/";
					TcpListener data = null;
					while ((line = reader.ReadLine()) != null)
					{
						// The argument is everything after the first space, so a path with spaces
						// stays whole.
						var arg = line.Contains(" ") ? line.Substring(line.IndexOf(' ') + 1) : "";
						switch (line.Split(' ')[0].ToUpperInvariant())
						{
							case "USER": user = arg; writer.WriteLine("331 password"); break;
							case "PASS": writer.WriteLine(user + " " + arg == login ? "230 in" : "530 denied"); break;
							case "PWD": writer.WriteLine("257 \"" + dir + "\""); break;
							// An absolute path replaces dir, a relative one is appended; the
							// folder is never checked.
							case "CWD": dir = arg.StartsWith("/") ? arg : dir.TrimEnd('/') + "/" + arg; writer.WriteLine("250 ok"); break;
							case "PASV":
								data = new TcpListener(IPAddress.Loopback, 0);
								data.Start();
								int port = ((IPEndPoint)data.LocalEndpoint).Port;
								// The port is given as its high and low byte: 50000 becomes
								// 195,80, since 195 × 256 + 80 = 50000.
								writer.WriteLine("227 Passive (127,0,0,1," + port / 256 + "," + port % 256 + ")");
								break;
							case "STOR":
							case "NLST":
							case "LIST":
								writer.WriteLine("150 data");
								// Takes one data connection on the listener from the last PASV;
								// STOR reads until the client closes it, while NLST and LIST send
								// an empty listing.
								using (var connection = data.AcceptTcpClient())
								{
									if (line.StartsWith("STOR"))
										Files[(arg.StartsWith("/") ? "" : dir.TrimEnd('/') + "/") + arg] = UploadTests.ReadAll(connection.GetStream());
								}
								// The data listener is stopped after each transfer, so every
								// transfer needs a new PASV.
								data.Stop();
								writer.WriteLine("226 done");
								break;
							case "QUIT": writer.WriteLine("221 bye"); return;
							// Any other command, such as TYPE, is simply answered 200.
							default: writer.WriteLine("200 ok"); break;
						}
					}
				}
			}

			/// <summary>
			/// Stops accepting; the pending accept callback then throws, and that exception is
			/// swallowed.
			/// </summary>
			public void Dispose() { listener.Stop(); }
		}
	}
}
