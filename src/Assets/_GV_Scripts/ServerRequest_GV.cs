using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using Random = UnityEngine.Random;
using System.Text;
using UnityEngine.Networking;
using LitJson;

// places approopriate data and call server requests
// deals with establishing the connection with the servers and making requests and receiving data from them 
// it asks ServerAPI to craft the requests
public class ServerRequest_GV : MonoBehaviour
{
    public GameObject ServerErrorObj;
    /// <summary>
    /// A null result means the request failed. A non-null result is the response body.
    /// </summary>
    public delegate void ServerCallback(string result);


    void Start()
    {
        
    }

    void Update()
    {

    }

    // This one is the main API for API calls (to get puzzles and puzzle batches)
    public void www2(ServerCallback cb, string url, WWWForm params_form)
    {
        // Null data makes this a GET. The token is read from PlayerPrefs at call time, not from
        // ServerAPI_GV.
        WWW www;

        Hashtable headers = new Hashtable();
        headers.Add("Content-Type", "application/json");
        headers.Add("Authorization", "Bearer " + PlayerPrefs.GetString("auth_token"));

        www = new UnityEngine.WWW(url, null, headers);

        StartCoroutine(www_enum(cb, www));
    }
    
    // this is the main API for login and/or sending scores back to API to add to the datbase
    public void www(ServerCallback cb,string url, string json)
    {
        WWW www;

        Hashtable headers = new Hashtable();
        headers.Add("Content-Type", "application/json");

        if (PlayerPrefs.HasKey("auth_token") && PlayerPrefs.GetString("auth_token") != null)
        {
            headers.Add("Authorization", "Bearer " + PlayerPrefs.GetString("auth_token"));
        }

        var data = System.Text.Encoding.UTF8.GetBytes(json);
        // Non-null data makes WWW send a POST with the JSON body.
        www = new UnityEngine.WWW(url, data, headers);
        
        StartCoroutine(www_enum(cb,www));
    }

    public IEnumerator www_enum(ServerCallback cb,WWW www)
    {
        yield return www;
       
        // Every request invokes cb exactly once: with null on error, or with the body otherwise.
        if (www.error != null)
        {
            // ServerErrorObj is optional. When it is unassigned, the error is reported only
            // through the null callback.
            if (ServerErrorObj != null) 
            {
                ServerErrorObj.SetActive(true);              
            }

            cb(null);
            
            print("www.text null");
        }
        else
        {
            print("www.text " + www.text);
            cb(www.text);
            
        }
    }

}
