using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

// Shows the confidence score of the model on display (a negative score: none found)
public class ConfidenceScore_GV : MonoBehaviour
{
    [Header("Score")]
    public Text Score_text;

    public void Setup(float score)
    {
        Score_text.text = score < 0 ? "N/A" : score.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
