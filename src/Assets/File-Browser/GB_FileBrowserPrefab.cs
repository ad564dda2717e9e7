/*
 * Gives a browser row its click behaviour. A folder row moves the owning GB_FileBrowser into that
 * folder, and a file row stores its full path as the browser's result. Both build the path from
 * currentDirectory, "/" and the row's label.
 */
using UnityEngine;
using UnityEngine.UI;

public class GB_FileBrowserPrefab : MonoBehaviour
{
	public GB_FileBrowser fileBrowser;

	void GetBrowserByName(){
		GameObject fileBrowser = GameObject.Find("FileBrowser");
		this.fileBrowser = fileBrowser.GetComponent<GB_FileBrowser>();
    }
	
	void GetBrowser(){
		// Assumes the row sits exactly six levels below the browser's root object in the prefab
		// hierarchy.
		GameObject fileBrowser = this.gameObject.transform.parent.parent.parent.parent.parent.parent.gameObject;
		this.fileBrowser = fileBrowser.GetComponent<GB_FileBrowser>();			
    }

    public string GetPrefabName(){
    	return transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text;
    }

    public void ChangeDirectory(){
    	GetBrowser();
    	fileBrowser.currentDirectory = fileBrowser.currentDirectory + "/" + GetPrefabName();
    	fileBrowser.UpdateBrowser();
    }

    public void ReturnFilePath(){
		GetBrowser();
		fileBrowser.result = fileBrowser.currentDirectory + "/" +  GetPrefabName();
    }
}
