/*
 * Registers a custom URL protocol that launches the program with /frombrowser followed by the
 * opened URL, supplying the command and icon strings that the base URLschemeManager writes.
 */
namespace Garsatra.SystemTools
{
    internal class FacebookLoginURLScheme : URLschemeManager
    {
        public FacebookLoginURLScheme(string pathToExe) : base(pathToExe) { }

        protected override string ProtocolDescription { get { return "URL:Garsatra Facebook Authentication"; } }
        protected override string Scheme { get { return "fbYOUR_FACEBOOK_APP_ID"; } }

        protected override string CreateShellOpenLine()
        {
            // The shell replaces %1 with the full URL that was opened.
            const string shell = "\"{0}\" \"/frombrowser\" \"%1\"";
            return string.Format(shell, pathToExe);
        }

        protected override string CreateIconLine()
        {
            const string icon = "\"{0}, {1}\"";
            return string.Format(icon, pathToExe, ProgramIconNumber);
        }
    }
}
