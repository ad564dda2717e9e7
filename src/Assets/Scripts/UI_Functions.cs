/*
 * Wraps scene loading, quitting and object destruction as public methods, including a scene load
 * that a coroutine delays by one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_Functions : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public void OpenScene(string sceneName) {
        SceneManager.LoadScene(sceneName);
    }
    public void QuitApp() {
        Application.Quit();
    }
    public void ReloadScene() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void OpenSceneTransition(string sceneName) {
        StartCoroutine(OpenScene_enum(sceneName));
    }

    public IEnumerator OpenScene_enum(string sceneName) {
        // WaitForSeconds counts scaled time, so with Time.timeScale at 0 the load never happens.
        yield return new WaitForSeconds(1);
        SceneManager.LoadScene(sceneName);
    }

    public void VibrateMobile() {
    }

    /// <summary>
    /// Inside this class a plain Destroy(obj) call would resolve to this method again, so the base
    /// call is qualified with UnityEngine.Object.
    /// </summary>
    public void Destroy(GameObject obj) {
        UnityEngine.Object.Destroy(obj);
    }
}
