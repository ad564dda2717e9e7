// Stand-in of TextMesh Pro's UI text (TMP_Text, TextMeshProUGUI, link info), written for this project. Nothing is laid
// out, so the link under a point is only known when the text holds a single link (see FindIntersectingLink).
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] string m_text = "";

        public virtual string text { get => m_text; set => m_text = value ?? ""; }

        // What TextMesh Pro finds when it lays the text out; here only the links of the rich text are found.
        public TMP_TextInfo textInfo
        {
            get
            {
                TMP_LinkInfo[] links = Regex.Matches(m_text, "<link=[\"']?([^\"'>]*)[\"']?>").Select(m => new TMP_LinkInfo(m.Groups[1].Value)).ToArray();
                return new TMP_TextInfo { linkInfo = links, linkCount = links.Length };
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        public int linkCount;
        public TMP_LinkInfo[] linkInfo;
    }

    public struct TMP_LinkInfo
    {
        readonly string id;

        public TMP_LinkInfo(string id)
        {
            this.id = id;
        }

        public string GetLinkID() => id;
    }

    public static class TMP_TextUtilities
    {
        // The index of the link at a screen position, or -1. With no text layout the position cannot be placed among the
        // characters: a text with exactly one link takes any point on it as on that link, one with more or none gives -1.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) => text.textInfo.linkCount == 1 ? 0 : -1;
    }
}
