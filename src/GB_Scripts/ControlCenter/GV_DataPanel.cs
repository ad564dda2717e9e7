/*
 * Drives one floating data panel: each frame it turns itself toward the player camera, builds tab
 * buttons and hidden tab pages from prefabs, and shows one page at a time as buttons are pressed.
 * Callers create tabs with the create methods and pair each with a button through createBtn, which
 * records the button in btns. Start then shows the empty-state panel only if no button was
 * recorded. The type string picks the border colour and decides which manager is told when the
 * panel is removed, using key and the bp_start/bp_end range.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace GenomeBrowser
{
    public class GV_DataPanel : MonoBehaviour
    {
        [HeaderAttribute("Hover Mesh")]
        public GameObject panelToHoverElement;
        public GameObject hoverMesh;

        [HeaderAttribute("Health Settings")]
        public Text bases,
            chromosome,
            extraInfo,
            records;
        
        public Image border;


        public Button pressed;

        public RectTransform btnContent;
        public GameObject btnPrefab;

        public GameObject annoTabPrefab;
        public RectTransform tabContent;

        public GameObject geneTabPrefab;

        public GameObject annoHeading;
        public GameObject annoGraphButton;

        public GameObject graphTabPrefab;

        public List<GameObject> geneThings;

        public GameObject menuBtn;

        /// <summary>
        /// Filled by createBtn and counted in Start, so buttons must be created before Start runs
        /// for the empty-state panel to stay hidden.
        /// </summary>
        public List<GameObject> btns = new List<GameObject>();

        /// <summary>
        /// Compared against "GeneSearch" and "Measurement" in Start, Remove and
        /// Remove_MeasureManager; any other value keeps the default border and skips both manager
        /// calls.
        /// </summary>
        public string type = "Pointer";

        public int bp_start, bp_end;

        public GameObject NoDataPanel;

        public void Awake()
        {
            // disable drag function
            if (GenomeManager.Instance.Player.GetModeType() == "Vr") {

                transform.parent.GetComponent<VRTK.VRTK_UIDraggableItem>().enabled = false;
            }
        }
        public void Start() {

            if (btns.Count == 0) {
                NoDataPanel.SetActive(true);
            } else {
                NoDataPanel.SetActive(false);
            }

            if (type == "GeneSearch") {
                border.color = Color.green;
            } else if (type == "Measurement") {

                border.color = Color.cyan;
            }
        }

        /// <summary>
        /// Identifies the gene to the gene search manager when a GeneSearch panel is removed.
        /// </summary>
        public string key;
        /// <summary>
        /// Runs after every Update, so movement made in Update this frame is already applied when
        /// the panel turns.
        /// </summary>
        public void LateUpdate()
        {
            RotatePanelToCamera();
        }

        /// <summary>
        /// Tears the panel down and tells the pointer its base-pair range is gone. Then, by type,
        /// it frees the gene search entry and re-enables its search button, or asks the measure
        /// manager to drop the element tied to this panel. Destroy is deferred to the end of the
        /// frame, so gameObject is still usable in the calls after it.
        /// </summary>
        public void Remove() {

            print("### REMOVE");
            Destroy(panelToHoverElement); // hidden rect element (should have same transform as background
            GenomeManager.Instance.Player.interaction.GetComponent<GV_PlayerPointer>().dataPanelDeleted(bp_start, bp_end);
            
            Destroy(menuBtn);
            Destroy(gameObject);

            if (type == "GeneSearch") {
                GenomeManager.Instance.SearchManager_Gene.RemoveGene(key);
                GenomeManager.Instance.SearchManager_Gene.EnableButton(key);

            } else if (type == "Measurement") {


                border.color = Color.cyan;
                GenomeManager.Instance.MeasureManager.DeleteElementByDatapanel(gameObject);
            }
        }

        /// <summary>
        /// Same teardown as Remove, except it leaves panelToHoverElement alone and does not call
        /// the measure manager's DeleteElementByDatapanel.
        /// </summary>
        public void Remove_MeasureManager() {

            GenomeManager.Instance.Player.interaction.GetComponent<GV_PlayerPointer>().dataPanelDeleted(bp_start, bp_end);
            Destroy(menuBtn);
            Destroy(gameObject);

            if (type == "GeneSearch") {
                GenomeManager.Instance.SearchManager_Gene.RemoveGene(key);
                GenomeManager.Instance.SearchManager_Gene.EnableButton(key);

            } else if (type == "Measurement") {

                border.color = Color.cyan;

            }
        }

        /// <summary>
        /// Keeps one selected tab button. The previous one, if any, goes back to grey normal text
        /// and its tab is hidden; then btn turns blue and bold, its tab is shown and it becomes
        /// pressed. A button with no tab only changes its text style.
        /// </summary>
        public void press(Button btn) {

            if (pressed != null) {
                Text unclicked_text = pressed.GetComponentInChildren<Text>();
                unclicked_text.color = new Color32(50, 50, 50, 255);
                unclicked_text.fontStyle = FontStyle.Normal;
                if (pressed.GetComponent<GV_Btn>().tab != null) {
                    pressed.GetComponent<GV_Btn>().tab.SetActive(false);
                }
            }

            Text clicked_text = btn.GetComponentInChildren<Text>();
            clicked_text.color = new Color32(9, 160, 229, 255);
            clicked_text.fontStyle = FontStyle.Bold;

            if (btn.GetComponent<GV_Btn>().tab != null) {
                btn.GetComponent<GV_Btn>().tab.SetActive(true); 
            }
            pressed = btn;

        }

        /// <summary>
        /// Tab pages start inactive so that only press makes them visible.
        /// </summary>
        public GameObject createAnnoTab()
        {
            GameObject a_tab = Instantiate(annoTabPrefab, tabContent.transform);
            a_tab.transform.SetParent(tabContent);
            a_tab.SetActive(false);
            return a_tab;
        }

        public GameObject createGeneTab()
        {
            GameObject g_tab = Instantiate(geneTabPrefab, tabContent.transform);
            g_tab.transform.SetParent(tabContent);
            g_tab.SetActive(false);
            return g_tab;
        }

        /// <summary>
        /// Wires the new button's GV_Btn with its label, the tab it reveals and the owning panel,
        /// and adds the button to btns.
        /// </summary>
        public GameObject createBtn(string name, GameObject tab, GV_DataPanel pnl)
        {
            GameObject tab_btn = Instantiate(btnPrefab, btnContent.transform); //btn
            tab_btn.transform.SetParent(btnContent);
            GV_Btn newBtn = tab_btn.GetComponent<GV_Btn>();
            newBtn.btnName.text = name;
            newBtn.tab = tab;
            newBtn.Panel = pnl;
            btns.Add(tab_btn);

            return tab_btn;
        }

        public GameObject createGraphTab()
        {
            GameObject graph_tab = Instantiate(graphTabPrefab, tabContent.transform);
            graph_tab.transform.SetParent(tabContent);
            graph_tab.SetActive(false);
            return graph_tab;
        }

        /// <summary>
        /// Every component of direction is set to zero, so LookAt targets the camera position
        /// itself. The 180 degree turn about Y then points the panel's forward axis away from the
        /// camera, so the front of the UI faces the viewer.
        /// </summary>
        private void RotatePanelToCamera()
        {
            Camera cam = GenomeManager.Instance.Player.playerCam.GetComponent<Camera>();
            Vector3 direction = cam.transform.position - transform.position;
            direction.x = direction.z = direction.y = 0;
            transform.LookAt(cam.transform.position - direction);

            transform.Rotate(0, 180, 0);
        }

        public void PanelSelected()
        {
            print("PanelSelected");
        }

        public void PanelDeselected()
        {
            print("PanelDeselected");
        }
    }
}
