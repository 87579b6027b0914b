/*
 * Shows a numeric badge: hidden for zero or negative counts, otherwise visible with the number as
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class NotificationLabel : MonoBehaviour
    {
        [SerializeField]
        Text notificationValue;

        public void SetValue(int value)
        {
            if (value <= 0)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            notificationValue.text = value.ToString();
        }
    }
}
