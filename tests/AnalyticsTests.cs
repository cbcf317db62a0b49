/*
 * Checks that the analytics code posts collected events to a local form listener and keeps events
 * across a refused post. Each test points a library address setting at a FormListener and drives
 * the analytics managers through Start and Stop. It then reads the posts the listener queued and
 * the errors the logger wrote, and a finally block clears the address again. The Google Analytics
 * test also watches the ga file under the sandbox's local app data, which holds hits not yet sent.
 * FormListener takes a free loopback port, serves requests on a background thread and hands each
 * parsed form to Next through a blocking queue.
 */
extern alias Privitix;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Garsatra.Analytics;
using Garsatra.AppSettings;
using Garsatra.GoogleAnalytics;
using Garsatra.GoogleAnalytics.NET;
using Garsatra.Logs;
using Newtonsoft.Json.Linq;
using Xunit;
using LibrarySettings = Privitix::Garsatra.Properties.Settings;

namespace Garsatra.Tests
{
	public class AnalyticsTests
	{
		static AnalyticsTests() { Sandbox.Init(); }

		static readonly string GaFile = Path.Combine(Sandbox.LocalAppData, "Garsatra", "ga");

		[Fact]
		public void EventsAreCollectedAndPostedWithTheRunAndInstall()
		{
			using (var service = new FormListener())
			{
				LibrarySettings.Default.ServiceAddress = service.Address;
				try
				{
					// Clearing the last date makes the next Start count as a first run, which is
					// why appInstall is expected ahead of appRun.
					SettingsManager.Instance.AnalyticsLastDate = "";
					MSAnalyticsManager.Instance.Start();
					AnalyticsCollector.ImageUploadFail("Test", true, 413, "too large");
					AnalyticsCollector.EventCroppedHotkeyActivated("Test");
					MSAnalyticsManager.Instance.Stop();

					// The post is expected only after Stop; Next waits up to ten seconds for it.
					var post = service.Next();
					Assert.Equal("/stat", post.Path);
					Assert.Equal(GoogleAnalyticsId.ClientId, post.Form["device"]);
					Assert.Equal("windows", post.Form["type"]);
					// Events that other tests reported earlier come first.
					var events = JArray.Parse(post.Form["events"]).Reverse().Take(4).Reverse().ToList();
					Assert.Equal(new[] { "appInstall", "appRun", "imageUploadFail", "hotkeyActivated" }, events.Select(e => (string)e["name"]));
					var failed = events[2]["parameters"];
					// The true passed to ImageUploadFail arrives as 1.
					Assert.Equal(1, (int)failed["from_editor"]);
					Assert.Equal(413, (int)failed["error_code"]);
					Assert.Equal("too large", (string)failed["error_description"]);
					Assert.Equal("cropped shot", (string)events[3]["parameters"]["hotkey"]);

					// The next start is no longer the first; nothing is posted twice.
					MSAnalyticsManager.Instance.Start();
					MSAnalyticsManager.Instance.Stop();
					var second = service.Next();
					Assert.Equal(new[] { "appRun" }, JArray.Parse(second.Form["events"]).Select(e => (string)e["name"]));
					// Both posts carry the same session value, so the session outlives a Stop and
					// Start pair.
					Assert.Equal(post.Form["session"], second.Form["session"]);
				}
				finally
				{
					LibrarySettings.Default.ServiceAddress = "";
				}
			}
		}

		[Fact]
		public void EventsOfARefusedPostAreSentWithTheNextOne()
		{
			using (var service = new FormListener())
			{
				LibrarySettings.Default.ServiceAddress = service.Address;
				try
				{
					// Counting matching log errors lets the test wait for the 500 answer to be
					// logged instead of sleeping; the count taken before the post discounts
					// entries from earlier tests.
					Func<int> failures = () => Regex.Matches(Logger.Instance.ReadErrors(), "Analytics thread.*InternalServerError").Count;
					int before = failures();
					service.Status = 500;
					AnalyticsCollector.EventCroppedHotkeyActivated("Test");
					MSAnalyticsManager.Instance.Stop();
					// The refused post is taken only to empty the queue; its contents are not
					// checked.
					service.Next();
					Assert.True(SpinWait.SpinUntil(() => failures() > before, 10000));

					service.Status = 200;
					AnalyticsCollector.Print();
					MSAnalyticsManager.Instance.Stop();
					var names = JArray.Parse(service.Next().Form["events"]).Select(e => (string)e["name"]).ToList();
					// Only the last two names are compared, since events left by other tests may
					// come first; the event from the refused post must come before Print.
					Assert.Equal(new[] { "hotkeyActivated", "Print" }, names.Skip(names.Count - 2));
				}
				finally
				{
					LibrarySettings.Default.ServiceAddress = "";
				}
			}
		}

		[Fact]
		public void GoogleAnalyticsEventsAreKeptUntilAPostSucceeds()
		{
			File.Delete(GaFile);
			// No address: the provider keeps its do-nothing channel and nothing is kept.
			LibrarySettings.Default.GoogleAnalyticsAddress = "";
			GoogleAnalyticsProvider.Start();
			GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("editor", "shadow_to_image", "turn_on");
			// With no address, no ga file is written at all.
			Assert.False(File.Exists(GaFile));

			using (var ga = new FormListener())
			{
				LibrarySettings.Default.GoogleAnalyticsAddress = ga.Address + "collect";
				try
				{
					ga.Status = 500;
					GoogleAnalyticsProvider.Start();
					GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("editor", "shadow_to_image", "turn_on");
					GoogleAnalyticsProvider.Stop();
					// After a 500 answer, Stop leaves the hit in the ga file.
					Assert.Contains("shadow_to_image", File.ReadAllText(GaFile));

					// The next start sends what was kept; the refused post leaves it in the file.
					Func<int> refusals = () => Regex.Matches(Logger.Instance.ReadErrors(), "GoogleAnalytics.Send").Count;
					int before = refusals();
					GoogleAnalyticsProvider.Start();
					Assert.Equal("shadow_to_image", ga.Next().Form["ea"]);
					Assert.True(SpinWait.SpinUntil(() => refusals() > before, 10000));
					GoogleAnalyticsProvider.Stop();
					Assert.Contains("shadow_to_image", File.ReadAllText(GaFile));

					ga.Status = 200;
					GoogleAnalyticsProvider.Start();
					var hit = ga.Next();
					Assert.Equal("/collect", hit.Path);
					Assert.Equal("event", hit.Form["t"]);
					Assert.Equal(GoogleAnalyticsId.ClientId, hit.Form["cid"]);
					Assert.Equal("editor", hit.Form["ec"]);
					Assert.Equal("turn_on", hit.Form["el"]);
					// The file reads "[]" once the kept hits are cleared after the 200 answer; the
					// wait is needed because that happens after the post arrives.
					Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(GaFile) == "[]", 10000));
					GoogleAnalyticsProvider.Stop();
				}
				finally
				{
					LibrarySettings.Default.GoogleAnalyticsAddress = "";
				}
			}
		}
	}

	/// <summary>
	/// A listener on 127.0.0.1 that records each form post and answers with Status and Answer.
	/// </summary>
	sealed class FormListener : IDisposable
	{
		public class Post
		{
			public string Path;
			public Dictionary<string, string> Form = new Dictionary<string, string>();
		}

		readonly HttpListener listener = new HttpListener();
		readonly BlockingCollection<Post> posts = new BlockingCollection<Post>();
		public readonly string Address;
		public int Status = 200;
		public string Answer = "{\"result\": true}";

		public FormListener()
		{
			// Port 0 lets the system pick a free port, which the probe gives back before
			// HttpListener claims it.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			listener.Prefixes.Add(Address);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		/// <summary>
		/// The next post, waiting up to ten seconds for it.
		/// </summary>
		public Post Next()
		{
			Post post;
			// A missing request fails the test after ten seconds with "no request came" instead of
			// blocking forever.
			Assert.True(posts.TryTake(out post, 10000), "no request came");
			return post;
		}

		void Serve()
		{
			// Once Dispose closes the listener, GetContext throws, and the empty catch ends the
			// thread.
			try
			{
				while (true)
				{
					var context = listener.GetContext();
					var post = new Post { Path = context.Request.Url.AbsolutePath };
					// Splitting at the first '=' keeps any '=' inside a value, and '+' becomes a
					// space before unescaping. Pairs without '=' are dropped, and a repeated key
					// keeps its last value; for example, "a=b%3Dc+d&x" gives a = "b=c d".
					foreach (var pair in new StreamReader(context.Request.InputStream).ReadToEnd().Split('&'))
					{
						var parts = pair.Split(new[] { '=' }, 2);
						if (parts.Length == 2)
							post.Form[parts[0]] = Uri.UnescapeDataString(parts[1].Replace('+', ' '));
					}
					// The post is queued before the answer is written, so Next can return while
					// the client still waits for its response.
					posts.Add(post);
					// Status and Answer are read for each request, so a test can change Status
					// between posts.
					context.Response.StatusCode = Status;
					var body = Encoding.UTF8.GetBytes(Answer);
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			}
			catch (Exception)
			{
			}
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
