/*
 * Renders a table from a dictionary of string rows, where key 0 is the heading and keys 1 upward
 * are body rows. Setup clears both containers, stores the dictionary and rebuilds the table. It
 * creates one heading cell per heading string, and for each body row one row object holding one
 * cell per string.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class DataPanel_Panel_Table_GV : MonoBehaviour
{
    /*=====================================
     *
     * 
     *      Heading / Body - Containers
     *      
     * 
     * =====================================*/

    public GameObject Heading_Container;
    public GameObject Body_Container;

    /*=====================================
     *
     * 
     *
     *      Data
     *      
     * 
     * =====================================*/

    public string[] TableHeading_Genes = new string[] { "Chr", "Name", "Start", "End", "Direction" };
    public string[] TableHeading_Annotations = new string[] { "Chr", "Start", "End", "Score"};
    public Dictionary<int, string[]> TableDatabase;

    /*=====================================
     *
     * 
     *
     *      Prefabs
     *      
     * 
     * =====================================*/

    public GameObject HeadingColumn_Prefab;
    public GameObject BodyColumn_Prefab;
    public GameObject BodyRow_Prefab;

    /*=====================================
     *
     * 
     *
     *      Life Cycles
     *      
     * 
     * =====================================*/

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    void OnEnable()
    {
    }

    public void Setup(Dictionary<int, string[]> dataPoints_table)
    {
        // Unity defers Destroy to the end of the frame. The old cells therefore stay alongside the
        // new ones until then, and destroying children while looping over the transform does not
        // disturb the loop.
        DeleteAll();

        TableDatabase = dataPoints_table;
        SetupTableComplete();
    }

    void SetupTableComplete()
    {
        string[] tableHeadingRow = TableDatabase[0];
        SetupTableHeading(tableHeadingRow, Heading_Container, HeadingColumn_Prefab);

        // Looks up keys 1 through Count-1, so body keys must be contiguous and a gap throws
        // KeyNotFoundException. A dictionary without key 0 has already thrown one line earlier.
        for (int i = 1; i < TableDatabase.Count; i++)
        {
            string[] tableBodyRow = TableDatabase[i];
            SetupTableBodyRow(tableBodyRow, Body_Container, BodyColumn_Prefab);
        }
    }

    void SetupTableHeading(string[] headingRow, GameObject headingContainer, GameObject headingColumn_prefab)
    {
        for (int i = 0; i < headingRow.Length; i++)
        {
            GameObject column = Instantiate(headingColumn_prefab, headingContainer.transform);
            column.GetComponent<Text>().text = headingRow[i];
        }
    }

    void SetupTableBodyRow(string[] tableBodyRow, GameObject bodyContainer, GameObject bodyColumn_Prefab)
    {
        GameObject row = Instantiate(BodyRow_Prefab, bodyContainer.transform);
        for (int i = 0; i < tableBodyRow.Length; i++)
        {
            // Body cell text is set on the column prefab's first child, whereas heading text is
            // set on the heading prefab itself.
            GameObject column = Instantiate(BodyColumn_Prefab, row.transform).transform.GetChild(0).gameObject;
            column.GetComponent<Text>().text = tableBodyRow[i];
        }
    }

    void DeleteAll()
    {
        foreach (Transform child in Heading_Container.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in Body_Container.transform)
        {
            Destroy(child.gameObject);
        }
    }
}
