/*
 * UI button handlers that pass the typed level name to DatabaseController and WorkFTP. Uploading
 * registers the level and sends the local file, and loading asks for the server path and downloads
 * it. The listing buttons log local or server levels. WorkFTP must sit on the same GameObject,
 * because Start caches it and every handler uses it.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class FTPController : MonoBehaviour
{
    public InputField fileName;
    public InputField score;
    private WorkFTP workFTP;
    private  string fileExtention = ".txt";




    // Use this for initialization
    void Start()
    {
        workFTP = this.GetComponent<WorkFTP>();

    }

    public void UploadFileButton()
    {
        // Both branches register the level and upload the same "<name>.txt" file; only the log
        // line differs.
        if (!DatabaseController.Instance.ExistFile(fileName.text))
        {
            DatabaseController.Instance.UploadLevel(fileName.text,GetFileExtension());
            workFTP.UploadFile(fileName.text+GetFileExtension());
        }
        else
        {
            Debug.Log("Файл был обновлен!!!!!!");
            DatabaseController.Instance.UploadLevel(fileName.text, GetFileExtension());
            workFTP.UploadFile(fileName.text+GetFileExtension());
        }
    }
    public void LoadFileButton()
    {
        workFTP.LoadFile(DatabaseController.Instance.GetLevelPath(fileName.text));
        
    }

    public void ShowLocalFileButton()
    {
        DirectoryInfo dir = new DirectoryInfo(workFTP.GetLocalPathDirectory());
        FileInfo[] info = dir.GetFiles();

        foreach (FileInfo f in info)
        {
            string str = Path.GetFileNameWithoutExtension(f.Name);
            
            Debug.Log("Level Name = "+ str);
        }

    }
    public void ShowServerFileButton()
    {
        DatabaseController.Instance.ShowLevels();
       
    }

    public string GetFileExtension()
    {

        return fileExtention;
    }
    public void SetScoreButton()
    {
        // int.Parse throws FormatException on empty or non-numeric input; level_id defaults to 0
        // when unset.
        DatabaseController.Instance.SetScoreLevel(PlayerPrefs.GetInt("level_id", 0), int.Parse(score.text));
        Debug.Log("OK");
    }


}
