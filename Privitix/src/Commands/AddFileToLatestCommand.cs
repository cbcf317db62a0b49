/*
 * Records a file in the recent uploads list. The constructor keeps the title, time and optional
 * link. Running the command passes them to Uploads.Instance.AddRecentFile through
 * ExecuteInMainThread and then raises the finished event.
 */
using System; 
using Garsatra.LatestUploads;

namespace Garsatra.Commands
{
    public class AddFileToLatestCommand : MainCommand
    {
        private string title;
        private DateTime dt;
        private string link; 

        public AddFileToLatestCommand(string theTitle, DateTime theDt, string theLink = "")
        {
            title = theTitle;
            dt = theDt;
            link = theLink;
        }

        protected override void ImplementCommand()
        {
            MainCommand.ExecuteInMainThread(new MainThreadProcedure(Add));
            RaiseCommandFinished();
        }


        private void Add()
        {
            Uploads.Instance.AddRecentFile(title, dt, link);
        } 
    }
}
