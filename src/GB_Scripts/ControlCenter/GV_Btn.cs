using UnityEngine;
using UnityEngine.UI;

namespace GenomeBrowser
{
    // Tab button of a data panel: pressing it shows its tab in the panel
    public class GV_Btn : MonoBehaviour
    {
        public GameObject tab;
        public Text btnName;
        public GV_DataPanel Panel;

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(() => Panel.press(GetComponent<Button>()));
        }
    }
}
