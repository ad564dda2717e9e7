/*
 * Runs one two-point distance measurement. Enabling the component creates a fresh measurement
 * object, and each picked hover adds a hit position. The second pick fills in the measurement,
 * shows its line and registers it with MeasureManager. Disabling resets labels, points and panel
 * references, so the next enable starts over.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace GenomeBrowser
{
    public class MeasureManager_Measure : MonoBehaviour
    {
        public GameObject container;
        public List<Vector3> positions;
        public GameObject measurementPrefab;
        public GameObject measurementPrefab_instance;

        [Header("Labels")]
        public UnityEngine.UI.Text position1_label;
        public UnityEngine.UI.Text position2_label;
        public UnityEngine.UI.Text distance_label;

        public bool measuring;

        [Header("Messages")]
        public GameObject[] messages;

        [Header("Points Buttons")]
        public UnityEngine.UI.Button point1_btn;
        public UnityEngine.UI.Button point2_btn;
        public UnityEngine.UI.Button distance_btn;
        public GameObject dataPanel1, dataPanel2;






        void Start()
        {
        }

        void Update()
        {

        }

        void OnEnable()
        {
            measuring = true;
            measurementPrefab_instance = Instantiate(measurementPrefab, container.transform);

            EnableMessage(0);
            EnableButtons(1);


        }

        void OnDisable()
        {
            measuring = false;
            EnableMessage(0);
            EnableButtons(1);
            position1_label.text = "---";
            position2_label.text = "---";
            distance_label.text = "---";
            // Only the reference is cleared; the instance stays in the scene, where a record added
            // by AddPoint still refers to it.
            measurementPrefab_instance = null;
            positions.Clear();
            dataPanel1 = null;
            dataPanel2 = null;
        }


        public void HoverPoint_Add(GameObject dp){
            print("HoverPoint_Add");
            // Takes the hover stored under the key that comes last when enumerating savedHovers
            // and adds it together with the given data panel.
            var entry = GameObject.Find("Interaction").GetComponent<GV_PlayerPointer>().savedHovers.Keys.Last();
            var hover = GameObject.Find("Interaction").GetComponent<GV_PlayerPointer>().savedHovers[entry];

            AddPoint(hover,dp);
         } 
        /// <summary>
        /// The hit position comes from the HoverElement on obj, and the count after adding decides
        /// the step: 1 stores the first point and panel, 2 completes the measurement, and any later
        /// call only appends to positions.
        /// </summary>
        public void AddPoint(GameObject obj, GameObject dp)
        {
            // Get the hit position
            Vector3 pos = obj.GetComponent<HoverElement>().hitPosition;

            print("### POS : "+pos);


            this.positions.Add(pos);
            if (positions.Count == 1)
            {
                EnableMessage(1);
                EnableButtons(2);
                position1_label.text = positions[0].ToString();
                dataPanel1 = dp;
            }
            else if (positions.Count == 2)
            {


                dataPanel2 = dp;
                EnableMessage(2);
                EnableButtons(0);


                // SetMeasurement must run before distance is read for the label and before the
                // record is created, because the record copies distance and both points when it is
                // constructed.
                measurementPrefab_instance.GetComponent<MeasureManager_Measurement>().SetMeasurement(positions[0], positions[1]);

                measurementPrefab_instance.GetComponent<MeasureManager_Measurement>().AddDataPanel(dp);
                print("SET LABEL " + positions[0].ToString());

                position2_label.text = positions[1].ToString();
                distance_label.text = measurementPrefab_instance.GetComponent<MeasureManager_Measurement>().distance.ToString();


                measurementPrefab_instance.GetComponent<MeasureManager_Measurement>().line.gameObject.SetActive(true);
                GenomeManager.Instance.MeasureManager.AddDatabaseRecord(dataPanel1,dataPanel2, measurementPrefab_instance) ;
                measuring = false;
            }

        }
        /// <summary>
        /// id must be 0, 1 or 2; all three messages are hidden before the chosen one is shown.
        /// </summary>
        void EnableMessage(int id)
        {
            messages[0].SetActive(false);
            messages[1].SetActive(false);
            messages[2].SetActive(false);

            messages[id].SetActive(true);
        }
        /// <summary>
        /// 1 enables only the first-point button, 2 only the second-point button and 0 only the
        /// distance button; any other id leaves the buttons unchanged.
        /// </summary>
        void EnableButtons(int id)
        {

            if (id == 1)
            {
                //tap
                point1_btn.interactable = true;
                point2_btn.interactable = false;
                distance_btn.interactable = false;
                return;
            }
            if (id == 2)
            {

                // second point
                point1_btn.interactable = false;
                point2_btn.interactable = true;
                distance_btn.interactable = false;
                return;
            }

            if (id == 0)
            {
                // Result distance
                point1_btn.interactable = false;
                point2_btn.interactable = false;
                distance_btn.interactable = true;
                return;
            }
        }


    }
}
