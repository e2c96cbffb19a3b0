/*
 * Moves level files between the local levels folder and an FTP server. Downloads to disk go
 * through FtpWebRequest, while streaming a level, uploading and deleting each open a fresh
 * FluentFTP client with explicit TLS. Instance and localPathFolder are set in Awake, so callers
 * must run after it. UploadFile(string) stores files in the server root under a user-ID prefix.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;

public class WorkFTP : MonoBehaviour
{
    public static WorkFTP Instance;
    private string userNameToFTP = "FTP_USER";
    private string passwordToFTP = "FTP_PASSWORD";
    private string urlFTP = "ftp://levels.example/";
    private string localPathFolder = "ok";

    // Use this for initialization
    private void Awake()
    {
        Instance = this;
        localPathFolder = LevelEditor.levelsDirectory;
      
    }


    /// <summary>
    /// Uses passive binary transfer, and credentials are attached only when both user name and
    /// password are non-empty. With a save path the response is written to disk and null is
    /// returned; otherwise the body comes back as bytes.
    /// </summary>
    private byte[] downloadWithFTP(string ftpUrl, string savePath = "", string userName = "", string password = "")
    {
        FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(ftpUrl));
        request.UsePassive = true;
        request.UseBinary = true;
        request.KeepAlive = true;


        if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
        {
            request.Credentials = new NetworkCredential(userName, password);

        }

        request.Method = WebRequestMethods.Ftp.DownloadFile;
        if (!string.IsNullOrEmpty(savePath))
        {

            downloadAndSave(request.GetResponse(), savePath);
            return (null);
        }
        return (downloadAsbyteArray(request.GetResponse()));
    }

    private byte[] downloadAsbyteArray(WebResponse request)
    {
        using WebResponse response = request;
        using (Stream input = request.GetResponseStream())
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;

                // Copies in 16 KB chunks until Read returns 0.
                while (input.CanRead && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return (ms.ToArray());
            }
        }
    }

   /// <summary>
   /// The whole file is downloaded into memory before returning, so the returned MemoryStream stays
   /// readable after the client is disposed at method end; the caller owns that stream.
   /// </summary>
   public Stream GetStream(string path)
    {
        Debug.Log(path);
        using FluentFTP.FtpClient ftpClient = new FluentFTP.FtpClient(urlFTP);
        ftpClient.Credentials = new NetworkCredential(userNameToFTP, passwordToFTP);
        ftpClient.EncryptionMode = FluentFTP.FtpEncryptionMode.Explicit;
        ftpClient.Connect();
        ftpClient.DownloadDataType = FluentFTP.FtpDataType.Binary;

        ftpClient.SocketKeepAlive = true;
        ftpClient.Download(out byte[] levelBytes, path);
        return new MemoryStream(levelBytes);
    }

    private void downloadAndSave(WebResponse request, string savePath)
    {
        using WebResponse response = request;
        using Stream reader = request.GetResponseStream();
        // Creates the missing parent folder first, since FileMode.Create does not create
        // directories.
        if (!Directory.Exists(Path.GetDirectoryName(savePath)))
            Directory.CreateDirectory(Path.GetDirectoryName(savePath));
        using FileStream fileStream = new FileStream(savePath, FileMode.Create);

        int bytesRead = 0;
        byte[] buffer = new byte[2048];

        while (true)
        {
            bytesRead = reader.Read(buffer, 0, buffer.Length);
            if (bytesRead == 0)
            {
                break;
            }
            fileStream.Write(buffer, 0, bytesRead);
        }
        fileStream.Close();
    }
    public void DownloadFile(string fileNameDownloadFile, string fileNameSaveFile)
    {
        // Combining with an empty string leaves localPathFolder unchanged; the remote URL below is
        // plain concatenation, so urlFTP needs its trailing slash.
        string path = Path.Combine(
        string.Empty,
        localPathFolder);
        path = Path.Combine(path, fileNameSaveFile);

        downloadWithFTP(urlFTP+fileNameDownloadFile, path, userNameToFTP, passwordToFTP);
        Debug.Log(path);
    }
    string usableFileName(string remoteFileName)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(remoteFileName);
        string result = String.Empty;

        foreach (byte b in bytes)
        {
            result += (char)b;
        }

        return result;
    }

    public void UploadFile(string fileNameUploadFile, string fileNameSaveFile)
    {
        using FluentFTP.FtpClient ftpClient = new FluentFTP.FtpClient(urlFTP);
        ftpClient.Credentials = new NetworkCredential(userNameToFTP, passwordToFTP);
        ftpClient.EncryptionMode = FluentFTP.FtpEncryptionMode.Explicit;
        ftpClient.Connect();
        ftpClient.UploadDataType = FluentFTP.FtpDataType.Binary;

        // The local path is concatenated too, so the folder must end with a separator. An existing
        // remote file is overwritten, and the transfer is verified and retried on mismatch.
        ftpClient.UploadFile(localPathFolder + fileNameUploadFile, "/" + fileNameSaveFile, FluentFTP.FtpRemoteExists.Overwrite, false, FluentFTP.FtpVerify.Retry);
        ftpClient.Disconnect();
    }

    private void OnFileUploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
    {
        Debug.Log("Uploading Progreess: " + e.ProgressPercentage);
    }

    private void OnFileUploadCompleted(object sender, UploadFileCompletedEventArgs e)
    {
        Debug.Log("File Uploaded");
    }

    public void UploadFile(string uploadFileName)
    {
        // The remote name is the user ID, an underscore, then the file name: user 7 uploading
        // castle.txt writes /7_castle.txt.
        UploadFile(uploadFileName, DatabaseController.Instance.GetUserID().ToString() + "_" + uploadFileName);
    }

    public void LoadFile(string loadFileName)
    {
        // The same name serves as both the remote path and the local file name.
        DownloadFile(loadFileName, loadFileName);
    }

    public string GetLocalPathDirectory()
    {
        return localPathFolder;
    }
    /// <summary>
    /// Takes the remote path as given, without the user-ID prefix that UploadFile(string) adds.
    /// </summary>
    public void DeleteFileFromFTP(string fileName)
    {
        using FluentFTP.FtpClient ftpClient = new FluentFTP.FtpClient(urlFTP);
        ftpClient.Credentials = new NetworkCredential(userNameToFTP, passwordToFTP);
        ftpClient.EncryptionMode = FluentFTP.FtpEncryptionMode.Explicit;
        ftpClient.Connect();
        ftpClient.SocketKeepAlive = true;
        ftpClient.DeleteFile(fileName);
        ftpClient.Disconnect();
    }

}
