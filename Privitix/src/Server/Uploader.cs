/*
 * Upload contract: Send takes an image buffer, title and format details and reports an error code,
 * URL and modify flag through out parameters; SendFile uploads a file by path.
 */
using Garsatra.Files;

namespace Garsatra.Server {
    public interface Uploader {
        ImplementResult Send(byte[] pngbuffer, FileTitle title, string extension, string formatToSend,
                        bool fromEditor, string folderId, out int errorcode, out string url, out bool allowmodify);

        ImplementResult SendFile(string filePath, string fileName, string folderId, out string url);
    }
}
