/*
 * Sign-in and sign-out go through LoginManager and ApplicationManager against a local
 * AccountService, with one user added once for the whole class. The constructor points the service
 * address at it and Dispose clears the address and the stored session, so every test starts signed
 * out. Login returns the callbacks that ran, and only the success callback goes on to
 * ActionLoginSuccess, which stores the session. MailOfStoredToken decrypts the stored token and
 * asks the service which account owns it.
 */
extern alias Privitix;
using System;
using System.Collections.Generic;
using Garsatra.AppSettings;
using Garsatra.Login;
using Garsatra.Stubs;
using Garsatra.Transport;
using Garsatra.Transport.StandardRequests;
using Xunit;
using ServiceSettings = Privitix::Garsatra.Properties.Settings;

namespace Garsatra.Tests
{
	/// Sign-in and sign-out through LoginManager and ApplicationManager, against the service stand-in.
	public class LoginTests : IDisposable
	{
		/// <summary>
		/// The password holds a space and an ampersand, so a successful sign-in shows both reach
		/// the service intact.
		/// </summary>
		private const string Mail = "bob@mail.example", Password = "s3cret & more";
		private static readonly AccountService Service = new AccountService();
		private static readonly string UserId;

		static LoginTests()
		{
			Sandbox.Init();
			// The ID that AddUser returns is compared with the UserID stored after sign-in.
			UserId = Service.AddUser(Mail, Password, "Bob");
		}

		public LoginTests()
		{
			// xUnit creates a new instance for each test, so this constructor and Dispose run
			// around every test.
			ServiceSettings.Default.ServiceAddress = Service.BaseAddress;
		}

		public void Dispose()
		{
			ServiceSettings.Default.ServiceAddress = "";
			SettingsManager.Instance.IsLoggedIn = false;
			SettingsManager.Instance.Token = "";
		}

		/// The e-mail of the account that a stored token belongs to.
		private static string MailOfStoredToken()
		{
			// The token is stored encrypted and has to be decrypted before it is sent.
			ServerStandardAnswer answer = new UserInfoRequest().Send(DataProtector.Decrypt(SettingsManager.Instance.Token));
			Assert.True(answer.IsSucceded, answer.OriginalAnswer);
			// The "user" item is parsed into a dictionary, and its "mail" entry is the answer.
			return (string)answer.GetItemWithParsing<Dictionary<string, object>>("user")["mail"];
		}

		/// APILogin with handlers that record which of them ran and what they got.
		private static List<string> Login(string mail, string password)
		{
			var calls = new List<string>();
			// The callbacks are success(token, name, id), incorrect with no arguments, and
			// fail(code, description).
			LoginManager.APILogin(mail, password,
				(token, name, id) => { calls.Add("success"); LoginManager.ActionLoginSuccess(token, name, id); },
				() => calls.Add("incorrect"),
				(code, description) => calls.Add("fail " + code));
			return calls;
		}

		[Fact]
		public void GoodPasswordSignsInUntilSignOut()
		{
			Assert.Equal(new[] { "success" }, Login(Mail, Password));

			// A new instance reads the saved settings file, showing the session outlasts this run.
			var nextRun = (SettingsManager)Activator.CreateInstance(typeof(SettingsManager), true);
			Assert.True(nextRun.IsLoggedIn);
			Assert.Equal("Bob", nextRun.UserName);
			Assert.Equal(UserId, nextRun.UserID);
			// The stored token does not carry the user name in plain text.
			Assert.DoesNotContain("Bob", nextRun.Token);
			Assert.Equal(Mail, MailOfStoredToken());

			ApplicationManager.instance.ActionLogout();

			nextRun = (SettingsManager)Activator.CreateInstance(typeof(SettingsManager), true);
			Assert.False(nextRun.IsLoggedIn);
			Assert.Equal("", nextRun.Token);
		}

		[Fact]
		public void WrongPasswordIsIncorrectAndStoresNothing()
		{
			Assert.Equal(new[] { "incorrect" }, Login(Mail, "guess"));
			Assert.False(SettingsManager.Instance.IsLoggedIn);
			Assert.Equal("", SettingsManager.Instance.Token);
		}

		[Fact]
		public void UnreachableServiceFails()
		{
			// Nothing listens on port 1 of the loopback address, so the request fails and Login
			// reports InvalidErrorCode.
			ServiceSettings.Default.ServiceAddress = "http://127.0.0.1:1/";
			Assert.Equal(new[] { "fail " + ServerStandardAnswer.InvalidErrorCode }, Login(Mail, Password));
			Assert.False(SettingsManager.Instance.IsLoggedIn);
		}

		[Fact]
		public void FacebookRedirectSignsIn()
		{
			// The code parameter "c0de" from the redirect ends up in the mail of the account the
			// service signs in.
			LoginManager.CompleteFacebookLogin("fbYOUR_FACEBOOK_APP_ID://authorize/?state=9f2&code=c0de#_=_");

			Assert.True(SettingsManager.Instance.IsLoggedIn);
			Assert.Equal("facebook-c0de@facebook.example", MailOfStoredToken());
		}
	}
}
