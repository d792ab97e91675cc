// Stands in for I2 Localization's Localize component: shows its term's translation in the text on its object.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string Term { get; private set; }

        /// <summary>Shows the term's translation; a text that is not a known term is shown as it is.</summary>
        public void SetTerm(string primary)
        {
            Term = primary;
            string text = LocalizationManager.GetTermTranslation(primary) ?? primary;
            TMP_Text tmp = GetComponent<TMP_Text>();
            if (tmp != null)
            {
                tmp.text = text;
                return;
            }
            Text label = GetComponent<Text>();
            if (label != null)
            {
                label.text = text;
            }
        }
    }
}
