using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogSystem_Demo : MonoBehaviour
{

    public LogSystem LogSystem;

    // Start is called before the first frame update
    void Start()
    {
        // Started by its name string, so renaming RunDemo_enum breaks this call without a compile
        // error.
        StartCoroutine("RunDemo_enum");

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator RunDemo_enum()
    {
        yield return new WaitForSeconds(2);

        LogSystem.Log("AAAA");
        LogSystem.Log("BBBB");
        LogSystem.Log("DDDD");
    }
}
