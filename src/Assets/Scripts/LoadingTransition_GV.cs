/*
 * Shows a loading container while counting elapsed time, and survives scene loads until
 * EndTransition hides the container, stops the count and destroys the object, so each instance
 * serves one transition.
 */
using UnityEngine;

public class LoadingTransition_GV : MonoBehaviour
{

    public GameObject Container;

    public float Timer;
    public float Seconds;
    public bool EnableTimer;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        UpdateTimer();
    }

    public void StartTransition()
    {
        Container.SetActive(true);
        StartTimer();
    }

    public void EndTransition()
    {
        Container.SetActive(false);
        EndTimer();

        Destroy(gameObject);
    }

    private void StartTimer()
    {
        EnableTimer = true;
        Timer = 0f;
    }

    private void EndTimer()
    {
        EnableTimer = false;
        
    }

    private void UpdateTimer()
    {
        if (EnableTimer)
        {
            Timer += Time.deltaTime;
            // Seconds wraps at a minute: a Timer of 75.5 gives 15.5.
            Seconds = Timer % 60;
        }
    }
}
