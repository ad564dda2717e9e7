/*
 * Drives one file browser panel in the scene. It lists the subfolders and files of
 * currentDirectory, optionally filtered by extension, and creates one row prefab per entry under
 * the scroll content. Every navigation call refreshes through UpdateBrowser: clear the rows,
 * retitle, list again, draw again. Row objects write the chosen path into result, and the opener
 * polls that field before destroying the panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using UnityEngine;

public class GB_FileBrowser : MonoBehaviour
{

	public string defaultDirectory;
	public string currentDirectory;
	public List<string> extensions;
	public string[] directoryList;
	public string[] fileList;
	public string title;

	public GameObject titleTextBox;

	public GameObject directoryPrefab;
	public GameObject filePrefab;

	public GameObject scrollContent;

	public string result;

	public void InitializeBrowser(){
	    currentDirectory = defaultDirectory;
	    title = Path.GetFileName(currentDirectory);
	    UpdateDirectoryList();
	    UpdateFileList();
	    result = null;
	}
	
	public void UpdateDirectoryList(){
		directoryList = Directory.GetDirectories(currentDirectory);
	}

	public void UpdateFileList(){
		fileList = Directory.GetFiles(currentDirectory);
		// An empty extension list turns filtering off. Otherwise matches are exact and
		// case-sensitive, including the leading dot, so ".csv" keeps "a.csv" but drops "a.CSV".
		if(extensions.Count > 0){
			List<string> newFileList = new List<string>();
			foreach(string s in fileList){
				Debug.Log(Path.GetExtension(s));
				if(extensions.Contains(Path.GetExtension(s))){
					newFileList.Add(s);
				}
			}
			fileList = newFileList.ToArray();
		}
	}
	public void UpdateTitle(){
		title = Path.GetFileName(currentDirectory);
	}

	public void UpdateBrowser(){
		ClearAll();
		UpdateTitle();
		UpdateDirectoryList();
		UpdateFileList();
		ShowBrowser();
	}

	public void ShowBrowser(){
		titleTextBox.GetComponent<Text>().text = title;
		foreach(string s in directoryList){
			GameObject prefab = Instantiate(directoryPrefab, Vector3.zero, new Quaternion(0,0,0,0));
			prefab.transform.SetParent(scrollContent.transform, false);
			// Each row's label Text sits two children deep, and GB_FileBrowserPrefab.GetPrefabName
			// reads it back from that same place.
			prefab.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = Path.GetFileName(s);
		}
		foreach(string s in fileList){
			GameObject prefab = Instantiate(filePrefab, Vector3.zero, new Quaternion(0,0,0,0));
			prefab.transform.SetParent(scrollContent.transform, false);
			prefab.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = Path.GetFileName(s);
		}
	}

	public void ClearAll(){
		// Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
		// walks every index.
		for(int i = 0; i < scrollContent.transform.childCount; i++){
			Destroy(scrollContent.transform.GetChild(i).gameObject);
		}
	}

	public void PrecedentFolder(){
		// At a root folder GetDirectoryName returns null, so the browser stays in the current
		// folder.
		currentDirectory = Path.GetDirectoryName(currentDirectory) ?? currentDirectory;
		UpdateBrowser();
	}

	public void DefaultFolder(){
		currentDirectory = defaultDirectory;
		UpdateBrowser();
	}

	public void CloseBrowser(){
		Destroy(this.gameObject);
	}
}
