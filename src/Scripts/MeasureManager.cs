/*
 * Keeps the list of finished distance measurements, each linking two data panels and a measurement
 * object, and switches between the measuring UI's section panels. MeasureManager_Measure adds a
 * record after a second point is picked. Records are removed one at a time by id or by data panel,
 * or all at once before a new model is rendered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GenomeBrowser
{
    public class MeasureManager : MonoBehaviour
    {
        [Header("Managers")]
        public MeasureManager_Measure MeasureManager_Measure;

        [Header("Current Section")]
        public int currentSection;
        public GameObject[] sections;

        [Header("List Section Reference")]
        public MeasureManager_List MeasureManager_List;

        public List<MeasureRecord> databaseList;

        [Serializable]
        public struct MeasureRecord
        {
            public string ID;
            public GameObject DataPanel_1;
            public GameObject DataPanel_2;
            public GameObject MeasurementElement;
            public float distance;
            public Vector3 point1;
            public Vector3 point2;

            /// <summary>
            /// Distance and both points are copied from the measurement's
            /// MeasureManager_Measurement at creation; they are value types, so later changes to
            /// the component do not update the record. The ID is a random number from 0 to 999 as
            /// text, so two records can share an ID.
            /// </summary>
            public MeasureRecord(GameObject DataPanel_1, GameObject DataPanel_2, GameObject MeasurementElement)
            {
                ID = UnityEngine.Random.Range(0, 1000).ToString();
                this.DataPanel_1 = DataPanel_1;
                this.DataPanel_2 = DataPanel_2;
                this.MeasurementElement = MeasurementElement;
                this.distance = MeasurementElement.GetComponent<MeasureManager_Measurement>().distance;
                this.point1 = MeasurementElement.GetComponent<MeasureManager_Measurement>().point_1;
                this.point2 = MeasurementElement.GetComponent<MeasureManager_Measurement>().point_2;

            }

        }

        /// <summary>
        /// Finds the first record that uses obj as either panel, clears the measurement link on the
        /// other panel, destroys the line object and drops the record; the break must follow
        /// Remove, because a List changed during foreach throws on the next step.
        /// </summary>
        public void DeleteElementByDatapanel(GameObject obj)
        {
            foreach (MeasureRecord o in databaseList)
            {
                if (obj == o.DataPanel_1)
                {
                    o.DataPanel_2.GetComponent<GV_DataPanel>().Remove_MeasureManager();
                    Destroy(o.MeasurementElement);
                    databaseList.Remove(o);
                    break;
                }
                else if (obj == o.DataPanel_2)
                {
                    o.DataPanel_1.GetComponent<GV_DataPanel>().Remove_MeasureManager();
                    Destroy(o.MeasurementElement);
                    databaseList.Remove(o);
                    break;
                }

            }

        }
        /// <summary>
        /// Removes the first record with this ID, calling Remove on the first panel but only
        /// Remove_MeasureManager on the second, then refreshes the list UI even when nothing
        /// matched.
        /// </summary>
        public void DeleteElement(string id)
        {
            foreach (MeasureRecord o in databaseList)
            {
                if (o.ID == id)
                {
                    o.DataPanel_1.GetComponent<GV_DataPanel>().Remove();
                    o.DataPanel_2.GetComponent<GV_DataPanel>().Remove_MeasureManager();
                    Destroy(o.MeasurementElement);
                    databaseList.Remove(o);
                    break;
                }

            }
            this.MeasureManager_List.ReloadMeasurements();


        }
        /// <summary>
        /// The list is cleared after the loop, not inside it, since removing items during foreach
        /// would throw.
        /// </summary>
        public void DeleteAllElements()
        {
            foreach (MeasureRecord o in databaseList)
            {
                o.DataPanel_1.GetComponent<GV_DataPanel>().Remove();
                o.DataPanel_2.GetComponent<GV_DataPanel>().Remove();
                Destroy(o.MeasurementElement);
            }
            databaseList.Clear();

        }

        public void AddDatabaseRecord(GameObject DataPanel_1, GameObject DataPanel_2, GameObject MeasurementElement)
        {
            print("AddDatabaseRecord()");
            MeasureRecord meaureRecord = new MeasureRecord(DataPanel_1, DataPanel_2, MeasurementElement);
            databaseList.Add(meaureRecord);
            print("AddDatabaseRecord()" + databaseList.Count);

        }
        /// <summary>
        /// Returns 0 when the list was never assigned.
        /// </summary>
        public int GetDatabaseRecordsCount()
        {
            if (databaseList == null)
            {
                print("GetDatabaseRecordsCount ");
                return 0;
            }

            print("GetDatabaseRecordsCount " + databaseList.Count);
            return databaseList.Count;

        }
        void Awake()
        {
            new List<MeasureRecord>();

        }
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }
        void OnEnable()
        {
            this.UnlockSection();
        }
        void OnDisable()
        {



        }

        /// <summary>
        /// An empty chromosome on the current model opens section 1; any other value opens section
        /// 2.
        /// </summary>
        void UnlockSection()
        {
            if (GenomeManager.Instance.GB_ManageModelData.currentModel.chromosome == "")
            {
                EnableSection(1);
                return;
            }


            EnableSection(2);
        }


        /// <summary>
        /// Values 1 to 3 show sections[0] to sections[2]; any other value only updates
        /// currentSection and leaves the panels unchanged.
        /// </summary>
        public void EnableSection(int section)
        {
            this.currentSection = section;
            if (section == 1)
            {

                DisableAllSections();
                sections[0].SetActive(true);
                return;
            }

            if (section == 2)
            {

                DisableAllSections();
                sections[1].SetActive(true);
                return;
            }


            if (section == 3)
            {

                DisableAllSections();
                sections[2].SetActive(true);
                return;
            }

        }

        /// <summary>
        /// Reads four entries, so sections must have at least four elements.
        /// </summary>
        void DisableAllSections()
        {



            sections[0].SetActive(false);
            sections[1].SetActive(false);
            sections[2].SetActive(false);
            sections[3].SetActive(false);



        }

    }
}
