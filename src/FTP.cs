/*
 * Uploads one local file to an FTP server and holds settings for backup transfers. Upload names
 * the remote file after the local file's name and opens a binary upload request with the given
 * credentials. It then copies the file into the request stream in 2048-byte chunks. FTPRequest
 * only holds strings for such a transfer.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;

namespace _cyneVo
{
    public class FTP
    {
        public enum IntervalBackup
        {
            Time = 0,
            Day = 1,
            Week = 2,
            Month = 3
        }

        public IntervalBackup Interval { get; set; }
        public string ValueInterval { get; set; }

        public void Upload(string filename, string url, string Username, string Password)
        {
            // Any exception from opening, reading or sending reaches the caller.
            try
            {
                FileInfo fileInf = new FileInfo(filename);
                string uri = "ftp://" +  url + "/" + fileInf.Name;
                FtpWebRequest reqFTP;

                // Create FtpWebRequest object from the Uri provided
                reqFTP = (FtpWebRequest.Create(new System.Uri(uri)) as FtpWebRequest);

                reqFTP.Credentials = new NetworkCredential(Username, Password);
                // The connection is closed after this single request instead of being kept for
                // reuse.
                reqFTP.KeepAlive = false;

                reqFTP.Method = WebRequestMethods.Ftp.UploadFile;

                // Binary mode sends the bytes unchanged, which a backup file needs, whereas ASCII
                // mode may rewrite line endings.
                reqFTP.UseBinary = true;

                reqFTP.ContentLength = fileInf.Length;

                int buffLength = 2048;

                byte[] buff = new byte[buffLength];
                int contentLen;
                using (FileStream fs = fileInf.OpenRead())
                using (Stream strm = reqFTP.GetRequestStream())
                {
                    contentLen = fs.Read(buff, 0, buffLength);

                    // Read returns 0 only at end of file, so the loop stops right after the last,
                    // possibly partial, chunk is written.
                    while (contentLen != 0)
                    {
                        strm.Write(buff, 0, contentLen);
                        contentLen = fs.Read(buff, 0, buffLength);
                    }

                    strm.Close();
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

    public class FTPRequest
    {
        public String file { get; set; }

        public String FTTuser { get; set; }

        public String FTPPassword { get; set; }

        public String FTPUri { get; set; }

        public String PathBKP { get; set; }

        public String DbName { get; set; }
    }

}
