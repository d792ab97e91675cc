using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class CampaignLevelLoad : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    // Read the level index from the campaign map level object (watering hole)
    public void LoadLevel(int index)
    {
        // Store this value so it's values there's a universal storage container (PlatformManager for this player)
        PlatformManager.Instance.SelectedSequenceType = EvoSequence.SequenceType.Tutorial;
        // Always starts at the first part of the chosen sequence.
        PlatformManager.Instance.SelectedSequenceIndex = index;
        PlatformManager.Instance.SelectedSequencePart = 0;

        // All three selection fields must be set before this call, since the play space reads them
        // from PlatformManager.
        PlatformManager.Instance.LoadPlaySpace();
    }
}
