/*
 * Covers the S3 upload and the list of recent uploads, and supplies helpers that UploaderTests
 * also uses: the test PNG, ReadAll, FreePort and Serve. The S3 test runs a local HTTP listener
 * that checks each request's AWS Signature Version 4 with the known secret. It stores only signed
 * PUTs, keyed by path and content type, and refuses the rest with 403. The recent-uploads test
 * adds twelve items to the Uploads singleton, then builds a second instance the way a new run
 * would, to check what was saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Garsatra.AppSettings;
using Garsatra.LatestUploads;
using Garsatra.Transport;
using Garsatra.Transport.S3;
using Xunit;

namespace Garsatra.Tests
{
	public class UploadTests
	{
		static UploadTests() { Sandbox.Init(); }

		/// <summary>
		/// A 40 by 20 PNG shared with UploaderTests.
		/// </summary>
		internal static readonly byte[] Png = MakePng(40, 20);

		[Fact]
		public void S3UploadIsSignedAndStoredThroughTheBucketAddress()
		{
			// Keyed by raw URL plus content type, so one lookup checks both the path and the type.
			var objects = new Dictionary<string, byte[]>();
			string address;
			using (Serve(ctx =>
				{
					var body = ReadAll(ctx.Request.InputStream);
					// Also requires the credential scope to name region eu-west-1 and service s3.
					bool signed = SignedBySigV4(ctx.Request, body, "s3cret") && ctx.Request.Headers["Authorization"].Contains("/eu-west-1/s3/");
					if (signed && ctx.Request.HttpMethod == "PUT")
						objects[ctx.Request.RawUrl + " " + ctx.Request.ContentType] = body;
					// The 403 for a bad signature is what the last upload below is expected to
					// turn into a TransportException.
					ctx.Response.StatusCode = signed ? 200 : 403;
				}, out address))
			{
				SettingsManager.Instance.S3_BucketAddress = address;
				SettingsManager.Instance.S3_Region = "eu-west-1";
				var text = Path.Combine(Sandbox.Root, "notes.txt");
				File.WriteAllText(text, "hello");
				var culture = Thread.CurrentThread.CurrentCulture;
				// Thai culture uses the Buddhist calendar by default, so a date written with the
				// current culture would carry another year, and the 15-minute check in
				// SignedBySigV4 would fail.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
				try
				{
					Assert.True(S3HeadBucketRequest.CreateWithAddress(SettingsManager.Instance.S3_BucketAddress, "eu-west-1").CheckBucketAvailable("AKID", "s3cret"));
					new S3UploadRequest().UploadFile(new AmazonPNGUploadSettings(Png, "png", "bucket", SettingsManager.Instance.S3_BucketAddress, "AKID", "s3cret", "/shots/a.png"));
					new S3UploadRequest().UploadFile(new AmazonFileUploadSettings(text, "bucket", SettingsManager.Instance.S3_BucketAddress, "AKID", "s3cret", "/shots/notes.txt"));
					// The wrong secret gives a different signature and a 403; nothing is stored,
					// so the count below stays at two.
					Assert.ThrowsAny<TransportException>(() => new S3UploadRequest().UploadFile(new AmazonPNGUploadSettings(Png, "png", "bucket", address, "AKID", "wrong", "/shots/b.png")));
				}
				finally
				{
					Thread.CurrentThread.CurrentCulture = culture;
				}
				Assert.Equal(Png, objects["/shots/a.png image/png"]);
				Assert.Equal("hello", Encoding.UTF8.GetString(objects["/shots/notes.txt text/plain"]));
				Assert.Equal(2, objects.Count);
			}
		}

		[Fact]
		public void LatestUploadsAreKeptBetweenRuns()
		{
			int changes = 0;
			// Counts the change notifications; one per added item is expected, twelve in all.
			Uploads.Instance.PropertyChanged += (s, e) => changes++;
			for (int i = 0; i < 10; i++)
				Uploads.Instance.AddRecentPicture("old " + i, DateTime.Now, Png, "png", "http://x/" + i);
			// Items lists the newest first, so after ten adds index 9 is the oldest; its miniature
			// file is expected to be deleted once more items push it out.
			var dropped = Uploads.Instance.Items.ElementAt(9).MiniaturePath;
			Uploads.Instance.AddRecentPicture("picture", DateTime.Now, MakePng(300, 100), "png", "http://x/p");
			Uploads.Instance.AddRecentFile("notes.txt", DateTime.Now, "http://x/n");

			Assert.Equal(12, changes);
			Assert.Equal(10, Uploads.Instance.ItemsCount);
			Assert.False(File.Exists(dropped));
			// The non-public constructor is reached with nonPublic set to true, giving a fresh
			// instance that can only know what was saved.
			var nextRun = (Uploads)Activator.CreateInstance(typeof(Uploads), true);
			var items = nextRun.Items.ToList();
			// Items holds one entry more than ItemsCount; that extra, last entry is not a real
			// item.
			Assert.Equal(nextRun.ItemsCount + 1, items.Count);
			Assert.Equal(new[] { "notes.txt", "picture" }, items.Take(2).Select(i => i.Title));
			Assert.Equal("http://x/p", items[1].Link);
			// The file upload is expected to have no miniature.
			Assert.Null(items[0].MiniaturePath);
			using (var miniature = Image.FromFile(items[1].MiniaturePath))
				Assert.Equal(new Size(32, 10), miniature.Size);
			Assert.False(items.Last().IsRealItem);
			Assert.True(items.Take(10).All(i => i.IsRealItem));
		}

		internal static byte[] MakePng(int width, int height)
		{
			using (var bitmap = new Bitmap(width, height))
			using (var stream = new MemoryStream())
			{
				bitmap.SetPixel(1, 1, Color.Red);
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				return stream.ToArray();
			}
		}

		internal static byte[] ReadAll(Stream stream)
		{
			var buffer = new MemoryStream();
			stream.CopyTo(buffer);
			return buffer.ToArray();
		}

		internal static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			// Binding to port 0 lets the system pick a free port; the listener is stopped so the
			// caller can bind that port.
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// An HTTP listener on a free local port that hands each request to handle.
		internal static IDisposable Serve(Action<HttpListenerContext> handle, out string address)
		{
			var listener = new HttpListener();
			address = "http://127.0.0.1:" + FreePort();
			// HttpListener prefixes must end with a slash.
			listener.Prefixes.Add(address + "/");
			listener.Start();
			AsyncCallback next = null;
			next = result =>
			{
				try
				{
					var ctx = listener.EndGetContext(result);
					// The next request is accepted before this one is handled, so requests do not
					// wait on each other.
					listener.BeginGetContext(next, null);
					// The response is closed even when handle throws, so the client always gets an
					// answer.
					try { handle(ctx); } finally { ctx.Response.Close(); }
				}
				catch (Exception) { }
			};
			// Exceptions in the callback are swallowed, including those raised once the returned
			// listener is disposed and EndGetContext fails.
			listener.BeginGetContext(next, null);
			return listener;
		}

		/// Checks an S3 request as S3 does: the body's SHA-256, a current x-amz-date, and the AWS
		/// Signature Version 4 over the signed headers with the given secret.
		static bool SignedBySigV4(HttpListenerRequest r, byte[] body, string secret)
		{
			Func<byte[], string> hex = b => BitConverter.ToString(b).Replace("-", "").ToLowerInvariant();
			Func<byte[], string, byte[]> hmac = (k, s) => new HMACSHA256(k).ComputeHash(Encoding.UTF8.GetBytes(s));
			var auth = r.Headers["Authorization"] ?? "";
			// The Authorization header holds the algorithm, then comma-separated name=value pairs:
			// Credential, SignedHeaders and Signature.
			var parts = auth.Substring(auth.IndexOf(' ') + 1).Split(',').Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]);
			// Drops the access key, leaving date/region/service/aws4_request.
			var scope = parts["Credential"].Substring(parts["Credential"].IndexOf('/') + 1);
			var date = r.Headers["x-amz-date"];
			DateTime sent;
			// Refuses a date not in the basic ISO form, one more than 15 minutes from now, or a
			// body whose SHA-256 differs from x-amz-content-sha256.
			if (!DateTime.TryParseExact(date, "yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out sent)
				|| Math.Abs((sent - DateTime.UtcNow).TotalMinutes) > 15 || hex(SHA256.Create().ComputeHash(body)) != r.Headers["x-amz-content-sha256"])
				return false;
			// Each signed header becomes name:trimmed value plus a newline, in the order
			// SignedHeaders lists them.
			var headers = string.Concat(parts["SignedHeaders"].Split(';').Select(h => h + ":" + r.Headers[h].Trim() + "\n"));
			// Method, path, empty query, headers, signed header list and payload hash; the header
			// block's own trailing newline plus the join gives the blank line the format requires.
			var canonical = string.Join("\n", r.HttpMethod, r.RawUrl, "", headers, parts["SignedHeaders"], r.Headers["x-amz-content-sha256"]);
			var toSign = string.Join("\n", "AWS4-HMAC-SHA256", date, scope, hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(canonical))));
			var key = Encoding.UTF8.GetBytes("AWS4" + secret);
			// The signing key is an HMAC chain starting from "AWS4" plus the secret, over the
			// date, region, service and aws4_request in turn.
			foreach (var step in scope.Split('/'))
				key = hmac(key, step);
			return hex(hmac(key, toSign)) == parts["Signature"];
		}
	}
}
