/*
 * Builds HTTP requests for login, puzzle fetching and gene-to-disease lookup, and hands them to
 * the ServerRequest_GV component on server_manager. That component's callbacks route each response
 * back into the matching response method here. Awake loads the saved auth token from PlayerPrefs.
 * A successful login writes a new token, a logged-in flag and a batch key back to PlayerPrefs, and
 * the puzzle URL builders later read that batch key. PuzzleSolution and PuzzleSolutionRibo are
 * serializable records whose fields are all strings.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using System.Security.Cryptography;
using UnityEngine.UI;
using System.Text;
using LitJson;

/// <summary>
/// Numeric values such as score and the match, mismatch, open and extend values are carried as
/// text.
/// </summary>
[System.Serializable]
public class PuzzleSolution
{
    public string game_alignment_solution;
    public string score;
    public string puzzle_Id;
    public string token;
    public string star;
    public string date;
    public string match;
    public string mismatch;
    public string open;
    public string extend; 
    public string trail;
    public string scoring_type;
}

/// <summary>
/// Holds both an alignment solution and a game_ss_solution, with separate seq_score and ss_score
/// fields plus a snapshot field.
/// </summary>
[System.Serializable]
public class PuzzleSolutionRibo
{
    public string token;
    public string game_alignment_solution;
    public string game_ss_solution;
    public string puzzle_Id;
    public string seq_score;
    public string ss_score;
    public string star;
    public string mismatch;
    public string match;
    public string open;
    public string extend;
    public string structure_match;
    public string snapshot;
}

/// Here we are communicating to the database using https methods
public class ServerAPI_GV : MonoBehaviour
{
    public GameObject server_manager;
    public GameObject OfflineAPI;
    public GameObject OfflineSystemAPI;
    public GameObject DownloadManager;
    public string auth_token;
    public static string url_api ="http://localhost:5000/api/";
    public static string url_link = "http://localhost:5000/api/";

    string json_puzzle_solution = "";  
    bool disable_submissions = false;
    public bool offline_mode_enabled = false;

    /// <summary>
    /// Endpoint bases looked up by request name; the puzzle methods append path segments to
    /// user_get_puzzle, and the gene lookup appends a query string.
    /// </summary>
    private Dictionary<string, string> api_url = new Dictionary<string, string>(){
        {"user_login_register"          ,"https://api.example/mobile/auth/login_register"},
        {"user_get_puzzle"              ,"https://api.example/mobile/puzzles/"},
        {"gene_to_disease"               ,"http://localhost:5000/api/diseases"},
    };

    /// <summary>
    /// Raised when a gene-to-disease lookup starts and lowered when its response is handled.
    /// </summary>
    public bool RequestInProgress;

    /// <summary>
    /// Loads the saved token before any request method runs, so auth_token holds the stored value,
    /// or an empty string on first run.
    /// </summary>
    private void Awake()
    {
        InitializeAuthToken();
    }

    void Update()
    {

    }

    public void get_geneToDiseases(string gene)
    {
        Debug.Log("get_geneToDiseases A:" + gene);
        RequestInProgress = true;

        // The gene is appended as given; for gene BRCA1 the URL is the diseases entry followed by
        // ?genes=BRCA1.
        string url = api_url["gene_to_disease"]+"?genes=" + gene;
        Dictionary<string, string> headers = new Dictionary<string, string>()
        {
            { "Content-Type", "application/json" },
        };
        // Headers are copied into a form, but www2 ignores the form and builds its own
        // Content-Type and Bearer Authorization headers.
        WWWForm form = new WWWForm();
        get_form_data(form, headers);
        server_manager.GetComponent<ServerRequest_GV>().
            www2(server_response_str => {
                get_geneToDiseases_response(server_response_str);
            }, url, form);
    }

    /// <summary>
    /// Callback target of www2: null means the request reported an error, otherwise the text is
    /// parsed and passed to GeneDiseaseAPI_GV.
    /// </summary>
    public void get_geneToDiseases_response(string server_response_str)
    {
        Debug.Log("get_geneToDiseases B:");

        if (server_response_str == null)
        {
            Debug.Log("ERROR SERVER");
        }
        else
        {
            try
            {
                Debug.Log("server_response_str" + server_response_str);
                // Parsing first means malformed JSON throws here and is logged by the catch before
                // the text reaches AddGeneDiseaseJSON.
                JsonData json = JsonMapper.ToObject(server_response_str);
                GeneDiseaseAPI_GV.Instance.AddGeneDiseaseJSON(server_response_str);

            }
            catch (Exception exception)
            {
                Debug.LogException(exception, this);
            }
        }

        // Reached after a null response, a success or a caught exception alike, so the flag does
        // not stay set once a response arrives.
        RequestInProgress = false;
    }

    public void user_login_bl()
    {
        string url = "https://api.example/mobile/auth/login_register";

        Debug.Log("url " + url);
        WWWForm form = new WWWForm();
        
        // creating random user since it's a device ID
        string email = generateRandomEmail(5, 10) + "@players.example";
        string password = generateRandomEmail(8, 10);

        // The JSON is built by concatenation; the generated values contain only lowercase letters
        // and digits, so none need escaping.
        string user_data = "{\"email\": \"" + email + "\"," +
            "\"password\": \"" + password + "\"}";

        server_manager.GetComponent<ServerRequest_GV>().
        www(server_response_str => {
            user_login_bl(server_response_str);
        }, url, user_data);
    }

    /// <summary>
    /// A missing or null access_token leaves every stored value unchanged and keeps the current
    /// scene.
    /// </summary>
    public void user_login_bl(string server_response_str)
    {
        if (server_response_str == null)
        {
            Debug.Log("ERROR SERVER");
            return;
        }

        JsonData json = JsonMapper.ToObject(server_response_str);

        if (json.Keys.Contains("access_token") && json["access_token"] != null)
        {
            // The token goes to PlayerPrefs before the scene change because ServerRequest_GV reads
            // its Authorization value from there on every request.
            auth_token = json["access_token"].ToString();
            PlayerPrefs.SetString("auth_token", auth_token);
            PlayerPrefs.SetString("logged_in", "true");

            // Fixed batch key that get_puzzle and get_puzzle_batch insert as the first URL path
            // segment.
            PlayerPrefs.SetString("batch", "20200400509000"); 
            SceneManager.LoadScene("MainMenu [BL]");
        }

    }

    /// <summary>
    /// Random email generator for new user creation on back-end
    /// </summary>
    /// <param name="minCharAmount"> Minimum size of the email</param>
    /// <param name="maxCharAmount"> Maximum size of the email (exclusive)</param>
    /// <returns></returns>
    public static string generateRandomEmail(int minCharAmount, int maxCharAmount)
    {
        // Make a string full of aplha numeric characters
        const string allowedChars = "abcdefghijklmnopqrstuvwxyz0123456789";

        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            //How many characters do you want your string to be?
            int charAmount = SecureRange(rng, minCharAmount, maxCharAmount);

            //make a simple string and clear it (to clear it every time)
            String randomString = "";

            //run a loop for every letter you want to add to "result" string
            for (int i = 0; i < charAmount; i++)
                randomString += allowedChars[SecureRange(rng, 0, allowedChars.Length)].ToString();

            return randomString;
        }
    }

    /// <summary>
    /// Returns an int in [min, max) by taking four random bytes modulo the range; for example, a
    /// range of 36 and a value of 100 give min + 28. If max &lt;= min it returns min, so
    /// SecureRange(rng, 5, 5) is 5.
    /// </summary>
    private static int SecureRange(RandomNumberGenerator rng, int min, int max)
    {
        if (max <= min)
        {
            return min;
        }
        byte[] bytes = new byte[4];
        rng.GetBytes(bytes);
        uint value = BitConverter.ToUInt32(bytes, 0);
        return min + (int)(value % (uint)(max - min));
    }

    // load the game-play scene after a time
    IEnumerator load_scene(string scene_name, float time)
    {
        // Only runs if started with StartCoroutine; it waits the given seconds and then loads the
        // scene.
        yield return new WaitForSeconds(time);
        SceneManager.LoadScene(scene_name);
    }

    /// <summary>
    /// Adds each dictionary pair as a form field.
    /// </summary>
    private void get_form_data(WWWForm form, Dictionary<string, string> form_data)
    {
        foreach (var pair in form_data)
        {
            form.AddField(pair.Key, pair.Value);
        }
    }

    public void call_request(string request_type, Dictionary<string, string> form_data)
    {
    }

    /// <summary>
    /// For batch B, difficulty 2 and level 7 the URL ends in B/2/7.
    /// </summary>
    public void get_puzzle(int difficulty, int level_index)
    {
        string assembly_date = PlayerPrefs.GetString("batch");

        string url = api_url["user_get_puzzle"] + assembly_date + "/" + difficulty +"/" + level_index;

        print("get_puzzle_response" + url);
 
        Dictionary<string, string> headers = new Dictionary<string, string>()
        {
            { "Authorization", auth_token },
            { "Content-Type", "application/json" },
        };
        
        WWWForm form = new WWWForm();
        get_form_data(form,headers);

        server_manager.GetComponent<ServerRequest_GV>().
            www2(server_response_str => {
                get_puzzle_response(server_response_str);
            }, url, form);
    }

    public void get_puzzle_response(string server_response_str)
    {
        if (server_response_str == null)
        {
            print("ERROR SERVER");
            return;
        }

        try
        {
            // Takes the first entry of the puzzles array; a missing key or an empty array throws
            // and is logged by the catch.
            JsonData json = JsonMapper.ToObject(server_response_str)["puzzles"][0];
            string puzzleJson = json.ToJson();
        }
        catch (Exception exception)
        {
            Debug.LogException(exception, this);
        }
    }
    
    /// <summary>
    /// Sends ten independent requests for sizes 1 through 10, each passing level_index as the
    /// difficulty, and their responses may arrive in any order.
    /// </summary>
    public void get_puzzle_batches(int level_index)
    {
        // 10 puzzle types
        int total_puzzle_sizes = 10;
        print("get_puzzle_batches()");
        for (int i = 1; i <= total_puzzle_sizes; i++)
        {
            get_puzzle_batch(i, level_index);
        }
    }

    /// <summary>
    /// Uses the same URL shape as get_puzzle with size in the middle segment; the lambda captures
    /// size, so each response is paired with its request.
    /// </summary>
    public void get_puzzle_batch(int size,int difficulty)
    {
        print("get_puzzle_batch " + size + " - " + difficulty);
        string assembly_date = PlayerPrefs.GetString("batch");

        string url = api_url["user_get_puzzle"] + assembly_date + "/" + size + "/" + difficulty;
        
        print("get_puzzle_response" + url);

        Dictionary<string, string> headers = new Dictionary<string, string>()
        {
            { "Authorization", auth_token },
            { "Content-Type", "application/json" },
        };
        
        WWWForm form = new WWWForm();
        get_form_data(form,headers);
        
        server_manager.GetComponent<ServerRequest_GV>().
            www2(server_response_str => {
                get_puzzle_batch_response(size, server_response_str);
            }, url, form);
    }

    public void get_puzzle_batch_response(int size,string server_response_str)
    {
        if (server_response_str == null)
        {
            print("ERROR SERVER");
        }
    }
    
    /// <summary>
    /// Ensures the key exists by storing an empty string on first run, then reads it into
    /// auth_token.
    /// </summary>
    private void InitializeAuthToken()
    {
        if (!PlayerPrefs.HasKey("auth_token"))
        {
            PlayerPrefs.SetString("auth_token", "");
        }
        auth_token = PlayerPrefs.GetString("auth_token");
    }
    
}
