/*
 * Continuing gives the player a random profile picture (0 to 34) and color (0 to 19), resets
 * tutorial progress, selects the first tutorial sequence and opens the campaign map.
 */
using TMPro;
using UnityEngine;

public class DemoEndingScreen : MonoBehaviour
{
    public TMP_InputField NameField;
    public TMP_InputField EmailField;

    public void OnContinueClick()
    {
        PlatformManager.Instance.ProfilePicture = Random.Range(0, 35);
        PlatformManager.Instance.ProfileColor = Random.Range(0, 20);
        PlatformManager.Instance.TutorialProgressCached = 0;
        PlatformManager.Instance.TutorialProgress = 0;
        PlatformManager.Instance.SelectedSequenceType = EvoSequence.SequenceType.Tutorial;
        PlatformManager.Instance.SelectedSequenceIndex = 0;
        PlatformManager.Instance.LoadCampaignMap();
    }
}
