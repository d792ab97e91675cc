/*
 * Lets Tab and Shift+Tab move the UI selection. Each frame it takes the currently selected
 * Selectable and steps to the neighbour below it, or above it with Shift held. When there is no
 * neighbour it wraps to the far end. Start caches the event system that Update relies on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UITabBehavior : MonoBehaviour
{
    EventSystem system;

    void Start()
    {
        system = EventSystem.current;
    }

    void Update()
    {
        if (system.currentSelectedGameObject != null && Input.GetKeyDown(KeyCode.Tab))
        {
            Selectable selectable = system.currentSelectedGameObject.GetComponent<Selectable>();

            if (selectable != null)
            {
                bool goUp = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

                Selectable next = goUp ? selectable.FindSelectableOnUp() : selectable.FindSelectableOnDown();

                // With no neighbour in the chosen direction, selection wraps by walking the
                // opposite way until nothing is left. For example, with fields A, B and C stacked
                // top to bottom, Tab on C walks up and selects A, and Shift+Tab on A walks down to
                // C.
                if (next == null)
                {
                    next = selectable;

                    Selectable prev;

                    if (goUp)
                    {
                        while ((prev = next.FindSelectableOnDown()) != null)
                        {
                            next = prev;
                        }
                    }
                    else
                    {
                        while ((prev = next.FindSelectableOnUp()) != null)
                        {
                            next = prev;
                        }
                    }
                }

                // A simulated click makes a text field active for typing, not just highlighted.
                InputField inputField = next.GetComponent<InputField>();
                if (inputField != null)
                {
                    inputField.OnPointerClick(new PointerEventData(system));
                }

                system.SetSelectedGameObject(next.gameObject);
            }
        }
    }
}
