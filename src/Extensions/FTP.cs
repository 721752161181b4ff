/*
 * A small FTP client for FtpDeliveryExtension, over the framework's FtpWebRequest. Connect logs in;
 * ChangeDir and MakeDir work relative to the current folder; OpenUpload and DoUpload send a local
 * file block by block into the current folder.
 */
using System;
using System.IO;
using System.Net;

namespace Evvinix.GARBEREX.Extensions
{
    /// <summary>
    /// Holds one session's base URI, credentials and current folder, plus at most one upload in
    /// progress. Connect must come first, and an upload is OpenUpload followed by DoUpload calls
    /// until one returns 0.
    /// </summary>
    public class FTP
    {
        private string _serverUri;
        private NetworkCredential _credentials;
        /// <summary>
        /// The path below the server root, either empty or ending in "/". A name can then be
        /// appended directly, for example "reports/" + "a.pdf".
        /// </summary>
        private string _currentDir = "";
        private FileStream _uploadFile;
        private FtpWebRequest _uploadRequest;
        private Stream _uploadStream;
        /// <summary>
        /// This buffer is reused by every DoUpload call, so each block sent is at most 8192 bytes.
        /// </summary>
        private readonly byte[] _buffer = new byte[8192];

        public void Connect(string server, short port, string user, string password)
        {
            _serverUri = string.Format("ftp://{0}:{1}/", server, port);
            _credentials = new NetworkCredential(user, password);
            _currentDir = "";
            // A working-directory request is sent at once, so a wrong server or login throws a
            // WebException here rather than at the first upload.
            Send("", WebRequestMethods.Ftp.PrintWorkingDirectory);
        }

        public void Connect(string server, string user, string password)
        {
            Connect(server, 21, user, password);
        }

        public void ChangeDir(string folder)
        {
            try
            {
                // The folder is listed to test that it exists before _currentDir changes, so a
                // failure leaves the current folder as it was.
                Send(_currentDir + folder, WebRequestMethods.Ftp.ListDirectory);
            }
            catch (WebException ex)
            {
                FtpWebResponse response = ex.Response as FtpWebResponse;
                if (response != null && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    // Only a 550 "file unavailable" reply becomes an IOException naming the
                    // folder; every other failure is rethrown unchanged.
                    throw new IOException("FTP directory not found: " + folder, ex);
                }
                throw;
            }
            // Trimming slashes and then adding one keeps the trailing "/" rule: from "",
            // ChangeDir("/out/") gives "out/".
            _currentDir += folder.Trim('/') + "/";
        }

        public void MakeDir(string folder)
        {
            // The folder is created relative to the current folder, but the current folder does
            // not move into it.
            Send(_currentDir + folder, WebRequestMethods.Ftp.MakeDirectory);
        }

        public void OpenUpload(string localPath, string remoteName)
        {
            _uploadFile = File.OpenRead(localPath);
            _uploadRequest = CreateRequest(_currentDir + remoteName, WebRequestMethods.Ftp.UploadFile);
            _uploadRequest.ContentLength = _uploadFile.Length;
            _uploadStream = _uploadRequest.GetRequestStream();
        }

        /// <summary>Sends the next block; returns its size, or 0 once the upload is finished.</summary>
        public int DoUpload()
        {
            // Read returns 0 only at end of file, and that triggers the completion steps below.
            int count = _uploadFile.Read(_buffer, 0, _buffer.Length);
            if (count > 0)
            {
                _uploadStream.Write(_buffer, 0, count);
                return count;
            }
            _uploadStream.Close();
            // Fetching the response completes the transfer, so a server-side rejection of the
            // upload surfaces on this final call.
            _uploadRequest.GetResponse().Close();
            _uploadFile.Close();
            return 0;
        }

        public void Disconnect()
        {
            // Closes a local file left open by an upload that was not read to its end.
            if (_uploadFile != null)
            {
                _uploadFile.Close();
            }
            _serverUri = null;
            _credentials = null;
        }

        private FtpWebRequest CreateRequest(string path, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(_serverUri + path);
            request.Method = method;
            request.Credentials = _credentials;
            // The connection closes after each request, so every command logs in again with the
            // stored credentials.
            request.KeepAlive = false;
            return request;
        }

        private void Send(string path, string method)
        {
            // The response is closed unread; only success or a thrown WebException matters.
            CreateRequest(path, method).GetResponse().Close();
        }
    }
}
