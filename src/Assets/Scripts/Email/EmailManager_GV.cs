/*
 * Posts a file to an email endpoint as a multipart form. Setup overwrites the receiver and file,
 * or all four message fields. SendMessage then reads the file's bytes and posts them as
 * "Screenshot.jpg" with "email" and "content" fields, logging the outcome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class EmailManager_GV : MonoBehaviour
{

    [Header("Form URL")]
    public string url = "http://3dgv.example/api/email/email.php";

    [Header("Email FROM")]
    public string sender = "no-reply@3dgv.example";

    [Header("Email TO")]
    public string receiver = "share@3dgv.example";

    [Header("Content")]
    public string content = "Screenshot of 3DGV";

    [Header("Image")]
    public string filePath = "/Users/user/Library/Application Support/Company/3DGV - 3D Genome Viewer/test.jpg";

    [Header("Images")]
    public Image imageTest;
    public Texture2D image;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Setup(string sender, string receiver, string content, string file)
    {
        this.sender = sender;
        this.receiver = receiver;
        this.content = content;
        this.filePath = file;
    }
    /// <summary>
    /// Leaves sender and content at their current values.
    /// </summary>
    public void Setup(string receiver, string file)
    {
        this.receiver = receiver;
        this.filePath = file;
    }

    public void SendMessage()
    {
        StartCoroutine(SendMessage_enum());
    }
    IEnumerator SendMessage_enum()
    {
        // Each yield spreads the form building across frames before the upload.
        yield return null;

        WWWForm form = new WWWForm();
        form.AddField("email", receiver);
        form.AddField("content", content);

        // Throws if the file can't be read, which ends the coroutine before any request is sent.
        byte[] bytes = System.IO.File.ReadAllBytes(filePath);

        yield return null;

        form.AddBinaryData("image", bytes, "Screenshot.jpg", "image/jpg");

        yield return null;

        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            yield return www.SendWebRequest();

            // Failures are only logged. No retry is made and the caller isn't told.
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log("Form upload complete!");
            }
        }
    }
}
