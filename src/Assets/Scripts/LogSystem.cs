/*
 * Displays log messages in a scrolling list of text blocks, reached through a singleton that is
 * looked up lazily, and keeps every message in one string for the clipboard. Log appends to the
 * newest block until it would grow past 16250 characters, then opens a new block. Once LogLimit
 * blocks exist, it reuses the oldest one instead. Clear runs from Start, resets the text and
 * destroys all blocks, so the first message afterwards takes the branch that creates a block.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LogSystem : MonoBehaviour
{

    [Header("Container References")]
    public ScrollRect scrollRect;

    public GameObject container;

    [Header("Text block references")]
    public GameObject log_prefab;
    public List<GameObject> logs = new List<GameObject>();

    bool AutoScroll = true;

    /// <summary>
    /// Once this many blocks exist, a new block is made by recycling the oldest one rather than
    /// instantiating another.
    /// </summary>
    int LogLimit = 10;

    [Header("Text UI references")]
    public Text log;
    public Text logLine;
    int characterCount = 0;

    [Header("Text data references")]
    string full_txt = "";

    bool MergeLines = true;

    [Header("Menu")]
    public GameObject Menu;

    // Start is called before the first frame update
    void Start()
    {
        Clear();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private static LogSystem instance;

    public static LogSystem Instance
    {
        get
        {
            if (instance == null)
            {
                // The object is looked up in the loaded scene on first access; later reads return
                // the cached object.
                instance = FindObjectOfType(typeof(LogSystem)) as LogSystem;
            }

            return instance;
        }
        set
        {
            instance = value;
        }
    }

    public void Log(string txt)
    {

        full_txt = full_txt + txt + "\n";
        if(MergeLines && logs.Count >= 1)
        {
            int oldCharacterCount = logs[logs.Count-1].GetComponent<Text>().text.Length;

            // The added newline is not counted: a block of 16200 characters and a 100-character
            // message give 16300, which is over the limit, so the message starts a new block.
            if((oldCharacterCount + txt.Length) > 16250 )
            {
                if(logs.Count < LogLimit)
                {
                    GameObject logobj = Instantiate(log_prefab, container.transform);
                    logobj.name = "Text " + logs.Count;
                    logobj.SetActive(true);
                    logs.Add(logobj);
                    logs[logs.Count-1].GetComponent<Text>().text = txt;
                }
                else
                {
                    // Moving the oldest block to the last sibling index places it at the bottom of
                    // the container before it is reused for the newest text.
                    logs[0].transform.SetSiblingIndex(container.transform.childCount - 1);
                    logs.Add(logs[0]);
                    logs[logs.Count-1].GetComponent<Text>().text = txt;
                    logs.RemoveAt(0);
                }
            }
            else
            {
                Text logText = logs[logs.Count-1].GetComponent<Text>();
                logText.text = logText.text + "\n" + txt;
            }
        }
        else
        {
            GameObject logobj = Instantiate(log_prefab, container.transform);
            logobj.name = "Text " + logs.Count;
            logobj.SetActive(true);
            logs.Add(logobj);
            logs[logs.Count-1].GetComponent<Text>().text = txt;

        }

        if(AutoScroll)
        {
            scrollRect.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
        }

    }

    public void LogLine(string txt)
    {
        logLine.text = txt;
        scrollRect.velocity = new Vector2(0, 2000);
    }

    public void Clear()
    {
        characterCount = 0;
        log.text = "";
        logLine.text = "TERMINAL";
        full_txt = "";
        foreach (GameObject block in logs)
            Destroy(block);
        logs.Clear();
    }

    public void Copy()
    {
        GUIUtility.systemCopyBuffer = full_txt;
    }

    public void HideButtons()
    {
        Menu.SetActive(false);
    }


}
