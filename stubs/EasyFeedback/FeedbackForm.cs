// Stands in for Easy Feedback's FeedbackForm: Show opens its form panel.
using UnityEngine;

namespace EasyFeedback
{
    public class FeedbackForm : MonoBehaviour
    {
        /// <summary>The form panel, wired as the scene wires it.</summary>
        public GameObject Form;

        public bool IsOpen { get; private set; }

        public void Show()
        {
            IsOpen = true;
            if (Form != null)
            {
                Form.SetActive(true);
            }
        }
    }
}
