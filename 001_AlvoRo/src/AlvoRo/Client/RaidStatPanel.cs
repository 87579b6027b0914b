/*
 * Writes a stat as text, either as "cur/max" with an optional fill bar or as a bare number.
 */
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class RaidStatPanel : MonoBehaviour
    {
        [SerializeField]
        private Image filledBar;

        [SerializeField]
        private Text barValue;

        public void InitBar(int cur, int max)
        {
            barValue.text = cur + "/" + max;
            if (filledBar != null)
            {
                // The float cast keeps the fraction, so 3 of 4 fills 0.75.
                filledBar.fillAmount = (float) cur/max;
            }
        }

        public void InitBar(int cur)
        {
            barValue.text = cur.ToString();
        }
    }
}
