/*
 * Contract for recording recent uploads: pictures with their bytes and extension, or plain files,
 * each with a title, upload time and optional link.
 */
using System;

namespace Garsatra.LatestUploads {
    internal interface IUploadStorage {
        void AddRecentPicture(string title, DateTime uploadDateTime, byte[] imageBuffer, string imageExtension, string link = "");
        void AddRecentFile(string title, DateTime uploadDateTime, string link = "");
    }
}
