/*
 * Runs the account requests of the library against an AccountService started once per test class;
 * each test instance points the library's ServiceAddress setting at it. xUnit builds a new
 * instance for every test, so the constructor sets the address and Dispose clears it along with
 * the token and the signed-in flag. SignIn logs in and stores the token, encrypted, in
 * SettingsManager, where requests that take no token argument, such as ImageUploadRequest and
 * FeedbackRequest, are expected to find it. The last test checks upload names and links and needs
 * no service.
 */
extern alias Privitix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Garsatra.AppSettings;
using Garsatra.Logs;
using Garsatra.Server;
using Garsatra.Stubs;
using Garsatra.Transport;
using Garsatra.Transport.StandardRequests;
using Xunit;
using ServiceSettings = Privitix::Garsatra.Properties.Settings;

namespace Garsatra.Tests
{
	/// The account requests against the service stand-in, reached through the ServiceAddress setting.
	public class TransportTests : IDisposable
	{
		/// <summary>
		/// The password holds an ampersand, spaces, an equals sign and a non-ASCII letter, so a
		/// successful login shows it reaches the service intact.
		/// </summary>
		private const string Mail = "ann@mail.example", Password = "p&ss = wörd";
		/// <summary>
		/// Static and shared by every test here, so users, folders and feedback build up across
		/// tests.
		/// </summary>
		private static readonly AccountService Service = new AccountService();

		static TransportTests()
		{
			Sandbox.Init();
			// The user is added once, before any test, so every test can sign in with Mail and
			// Password.
			Service.AddUser(Mail, Password);
		}

		public TransportTests()
		{
			// ServiceSettings is the library's Settings, reached through the Privitix extern
			// alias.
			ServiceSettings.Default.ServiceAddress = Service.BaseAddress;
		}

		public void Dispose()
		{
			// Resets what SignIn and the constructor set, so a later test does not start signed
			// in.
			ServiceSettings.Default.ServiceAddress = "";
			SettingsManager.Instance.Token = "";
			SettingsManager.Instance.IsLoggedIn = false;
		}

		/// Signs in with LoginRequest and keeps the token as the program does.
		private static string SignIn()
		{
			ServerStandardAnswer answer = new LoginRequest().Send(Mail, Password);
			// On failure the raw answer is shown as the assertion message.
			Assert.True(answer.IsSucceded, answer.OriginalAnswer);
			string token = answer.GetItem<string>("access_token");
			// Stored encrypted as the settings keep it; the plain token is returned for requests
			// that take it as an argument.
			SettingsManager.Instance.Token = DataProtector.Encrypt(token);
			SettingsManager.Instance.IsLoggedIn = true;
			return token;
		}

		[Fact]
		public void LoginGivesTheAccountAndAWrongPasswordIsRefused()
		{
			ServerStandardAnswer answer = new LoginRequest().Send(Mail, Password);
			Assert.True(answer.IsSucceded);
			Assert.NotEmpty(answer.GetItem<string>("access_token"));
			// The user comes back as a nested object that must be parsed before its mail can be
			// read.
			Assert.Equal(Mail, answer.GetItemWithParsing<Dictionary<string, object>>("user")["mail"]);

			ServerStandardAnswer wrong = new LoginRequest().Send(Mail, "guess");
			Assert.False(wrong.IsSucceded);
			Assert.Equal(AccountService.WrongCredentials, wrong.ErrorCode);
			Assert.NotEmpty(wrong.ErrorDescription);
		}

		[Fact]
		public void UploadedImageIsServedAtTheLinkWithProgress()
		{
			SignIn();
			string folder = Service.AddFolder(Mail, "Work");
			// 250000 bytes counting 0 to 255 and wrapping around.
			byte[] image = Enumerable.Range(0, 250000).Select(i => (byte)i).ToArray();
			var percents = new List<double>();
			var request = new ImageUploadRequest();
			request.UploadedPercent += (s, e) => percents.Add(e.Percent);

			ServerStandardAnswer answer = request.Send("Shot 1", folder, "image/png", "png", 640, 480, image, new byte[] { 1, 2, 3 });

			Assert.True(answer.IsSucceded, answer.OriginalAnswer);
			// Exactly three progress events, in this order, are expected; the list must match
			// value for value.
			Assert.Equal(new[] { 0.4, 0.8, 1.0 }, percents);
			using (var client = new WebClient())
			{
				// Both links must serve back exactly the bytes that were uploaded.
				Assert.Equal(image, client.DownloadData(answer.GetItem<string>("url")));
				Assert.Equal(new byte[] { 1, 2, 3 }, client.DownloadData(answer.GetItem<string>("preview_url")));
			}
		}

		[Fact]
		public void UploadWithABadTokenIsRefused()
		{
			// No SignIn here: the token setting holds an encrypted value the service does not
			// know.
			SettingsManager.Instance.Token = DataProtector.Encrypt("expired");

			ServerStandardAnswer answer = new ImageUploadRequest().Send("Shot", null, "image/png", "png", 1, 1, new byte[] { 7 }, null);

			Assert.False(answer.IsSucceded);
			Assert.Equal(AccountService.InvalidToken, answer.ErrorCode);
		}

		[Fact]
		public void FoldersAreListedAsLoadFoldersReadsThem()
		{
			string token = SignIn();
			string id = Service.AddFolder(Mail, "Holidays");

			ServerStandardAnswer answer = new FoldersUploadRequest().Send(token);

			var folders = answer.GetItemWithParsing<List<Dictionary<string, object>>>("folders");
			Assert.Contains(folders, f => f["id"].ToString() == id && f["title"].ToString() == "Holidays");
			// The first folder is expected to have an id but no title, and an upload into that id
			// must still succeed.
			Assert.False(folders[0].ContainsKey("title"));
			Assert.True(new ImageUploadRequest().Send("Shot", folders[0]["id"].ToString(), "image/png", "png", 1, 1, new byte[] { 7 }, null).IsSucceded);
		}

		[Fact]
		public void ShortLinkRedirectsToTheAddress()
		{
			// The escaped space and the two query parameters must come back unchanged in the
			// Location header.
			const string address = "https://files.example/a%20b?x=1&y=2";

			string shortUrl = LinkShortener.ShortenUrl(address);

			Assert.StartsWith(Service.BaseAddress, shortUrl);
			var request = (HttpWebRequest)WebRequest.Create(shortUrl);
			// Without this the client would follow the redirect to files.example instead of
			// returning the redirect itself.
			request.AllowAutoRedirect = false;
			using (var response = (HttpWebResponse)request.GetResponse())
				Assert.Equal(address, response.Headers[HttpResponseHeader.Location]);
		}

		[Fact]
		public void UserInfoGivesMailAndId()
		{
			string token = SignIn();

			var user = new UserInfoRequest().Send(token).GetItemWithParsing<Dictionary<string, object>>("user");

			Assert.Equal(Mail, user["mail"]);
			// GetTokenFromUserInfo is expected to return the user's id, found with the token
			// SignIn stored.
			Assert.Equal(user["id"].ToString(), SettingsManager.Instance.GetTokenFromUserInfo());
		}

		[Fact]
		public void InboxMessageComesInTheAskedLanguage()
		{
			string token = SignIn();
			var texts = new Dictionary<string, string> { { "image_url", "" }, { "title", "Hello" }, { "action_url", "https://files.example/" }, { "description", "New" } };
			string id = Service.AddInboxMessage(Mail, "english", texts);
			// Passing id attaches the Russian text to the English message instead of creating a
			// new one.
			Service.AddInboxMessage(Mail, "russian", new Dictionary<string, string>(texts) { ["title"] = "Привет" }, id);

			ServerStandardAnswer answer = new InboxRequest().Send(token, id, "russian");

			// The answer must carry the Russian title, not the English one.
			Assert.Equal("Привет", answer.GetItemWithParsing<Dictionary<string, string>>("parameters")["title"]);
		}

		[Fact]
		public void FeedbackCarriesTheLogs()
		{
			SignIn();
			// This log line is expected to appear in the activity log sent with the feedback.
			Logger.Instance.WriteMessageToLog("TransportTests", "before feedback");

			ServerStandardAnswer answer = new FeedbackRequest().Send("It works", "reply@mail.example", true);

			Assert.True(answer.IsSucceded, answer.OriginalAnswer);
			AccountService.FeedbackEntry sent = Service.Feedback.Last();
			// The reply address is expected inside the message text, not in a field of its own.
			Assert.Contains("reply@mail.example", sent.Message);
			Assert.Equal(Mail, sent.Mail);
			Assert.Contains("before feedback", sent.Log["activity"]);
			Assert.NotEmpty(sent.Device);
		}

		[Fact]
		public void UpdateQuotaIsGrantedWhileItLasts()
		{
			// A quota of one for version 3.0.1: the first request is granted and the second
			// refused.
			Service.SetUpdateQuota("3.0.1", 1);

			Assert.True(UpdateQuoteManager.UpdateQuote("3.0.1"));
			Assert.False(UpdateQuoteManager.UpdateQuote("3.0.1"));
		}

		[Fact]
		public void SiteCodeIsIssuedForTheToken()
		{
			string token = SignIn();

			Assert.NotEmpty(new GenerateCodeRequest().Send(token).GetItem<string>("code"));
			// A token the service does not know gets no code.
			Assert.False(new GenerateCodeRequest().Send("expired").IsSucceded);
		}

		[Fact]
		public void UploadNamesAndLinksFollowTheHostSettings()
		{
			// Translit gives "Snimok ekrana #1", and ReplaceSpacesWithDashes then gives
			// "Snimok-ekrana-#1".
			string name = NameTranslator.ReplaceSpacesWithDashes(NameTranslator.Translit("Снимок экрана #1"));

			Assert.Equal("Snimok-ekrana-#1", name);
			// The SFTP path keeps # as it is, while both links below escape it as %23.
			Assert.Equal("/upload/Snimok-ekrana-#1.png", UploadFormatter.FormatSFTPPath("/upload/", name, "png"));
			Assert.Equal("https://files.example/shots/Snimok-ekrana-%231.png", UploadFormatter.FormatBaseUrl("https://files.example/shots", name, "png"));
			// The name may carry a subfolder, which ends up between the base URL and the file
			// name.
			Assert.Equal("https://cdn.example/uploads/Snimok-ekrana-%231.png", UploadFormatter.FormatBaseUrl("https://cdn.example", "uploads/" + name, "png"));
			// Both the scheme and the path are stripped, leaving only the host.
			Assert.Equal("files.example", UploadFormatter.PrepareSFTPHostName("sftp://files.example/home"));
		}
	}
}
