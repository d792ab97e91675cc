/*
 * Opens or closes a CommonSettings panel on each click, depending on whether it reports itself as
 * open. In the play space the button starts hidden and scaled to zero until InitializeButton turns
 * it back on.
 */
using UnityEngine;
using UnityEngine.UI;
using Evo;

public class SettingsButton : MonoBehaviour
{
    //assign in inspector
    public bool IsPlaySpace;
    public CommonSettings SettingsMenu;

    private void Awake()
    {
        if (IsPlaySpace)
        {
            // InitializeButton only reactivates the object and leaves this zero scale as it is.
            gameObject.transform.localScale = new Vector3(0f, 0f, 1f);
            gameObject.SetActive(false);
        }
    }

    public void InitializeButton()
    {
        if(IsPlaySpace)
        {
            gameObject.SetActive(true);
        }
    }

    public void OnSettingsClick()
    {
        if(SettingsMenu.IsSettingsOpen)
        {
            SettingsMenu.CloseSettings();
        }
        else
        {
            SettingsMenu.OpenSettings();
        }        
    }
}
