using Garsatra.AppSettings;
using Garsatra.Server;
using Xunit;

namespace Garsatra.Tests
{
	/// The connection tests of the settings window with the host settings still empty.
	public class SettingsConnectionTests
	{
		static SettingsConnectionTests() { Sandbox.Init(); }

		[Fact]
		public void SftpTestFailsWithoutAUser()
		{
			SettingsManager.Instance.SFTP_host = "";
			SettingsManager.Instance.SFTP_user = "";
			SettingsManager.Instance.RSAKeyPath = "";
			Assert.False(SFTPUploader.CheckConnection());
		}
	}
}
