/*
 * Opens a GB_FileBrowser panel in front of the main camera and relays its answer. OpenFileBrowser
 * spawns and fills the panel, and Update polls it each frame. When the panel's result is set,
 * Update copies it into result and destroys the panel, so callers read the chosen path here.
 */
using System.Collections.Generic;
using UnityEngine;

public class GB_OpenFileBrowserVR : MonoBehaviour
{

	public GameObject fileBrowserPrefab;
	GB_FileBrowser fileBrowser;
	Transform user;
	public List<string> extensions;
	public string directoryToBrowse;
	public string result;
	int frame;
    // Start is called before the first frame update
    void Start()
    {
	    result = null;
	    fileBrowser = null;
	    frame = 0;
    }

    // Update is called once per frame
    void Update()
    {
	    frame++;
	    if(fileBrowser != null && fileBrowser.result != null){
		    result = fileBrowser.result;
		    fileBrowser.CloseBrowser();
		    fileBrowser = null;
	    }
    }

    public void OpenFileBrowser(){
	    // frame counts frames since start or the last open, so a call within ten frames of the
	    // previous open is ignored.
	    if(frame > 9){
		    result = null;
		    Transform user = Camera.main.transform;
		    Vector3 filePosition = user.position + 0.3f*user.forward;

		    GameObject fileBrowserObject = Instantiate(fileBrowserPrefab, filePosition, user.rotation);
		    fileBrowser = fileBrowserObject.GetComponent<GB_FileBrowser>();
		    fileBrowser.extensions = extensions;
		    fileBrowser.defaultDirectory = directoryToBrowse;
		    fileBrowser.InitializeBrowser();
		    fileBrowser.ShowBrowser();
		    frame = 0;
	    }
    }

}
