using Tutorial;
using UnityEngine;

/// <summary>
/// The campaign map scene's controller. The screens report to it: a first visit plays the trailer
/// and then the novice/experienced choice, a player past the tutorial who is not onboarded gets the
/// onboarding screen, and the watering holes show the campaign progress.
/// </summary>
public class CampaignMapInteractions : MonoBehaviour
{
    public TrailerViewer Trailer;
    public CampaignInitialScreen InitialScreen;
    public OnboardingScreen Onboarding;
    public PaywallScreen Paywall;
    // Indexed by the sequence each watering hole loads.
    public CampaignMapInteractableObject[] WateringHoles;

    private void Awake()
    {
        // The screens start inactive; the trailer's Awake resets HasViewed, so it wakes only when shown.
        Trailer.Parent = this;
        InitialScreen.CampaignMapInteractions = this;
        Onboarding.Parent = this;
        Paywall.CampaignManager = this;
    }

    private void Start()
    {
        UpdateMap();

        PlatformManager platform = PlatformManager.Instance;
        if (platform.TutorialProgress >= (int)TutorialProgress.Complete)
        {
            Onboarding.gameObject.SetActive(!platform.Onboarded);
        }
        // Progress 0 and 1 are a fresh player, whom PlatformManager starts without menu music.
        else if (platform.TutorialProgress <= 1 && !TrailerViewer.HasViewed)
        {
            Trailer.gameObject.SetActive(true);
        }
    }

    public void OnTrailerComplete()
    {
        InitialScreen.gameObject.SetActive(true);
    }

    /// <summary>
    /// The next area is the first watering hole of the tutorial.
    /// </summary>
    public void SetNextAreaToNovicePlayer()
    {
        PlatformManager.Instance.SelectedSequenceType = EvoSequence.SequenceType.Tutorial;
        UpdateMap();
    }

    /// <summary>
    /// Moves the progress past the tutorial as a login does, so the next area is the first one after it.
    /// </summary>
    public void SetNextAreaToExperiencedPlayer()
    {
        PlatformManager platform = PlatformManager.Instance;
        platform.SelectedSequenceType = EvoSequence.SequenceType.Tutorial;
        if (platform.TutorialProgress <= (int)TutorialProgress.FightZone)
        {
            platform.TutorialProgress = (int)TutorialProgress.Complete;
            platform.TutorialProgressCached = (int)TutorialProgress.FightZone;
        }
        UpdateMap();
    }

    public void ShowPaywall()
    {
        Paywall.OpenDialog();
    }

    /// <summary>
    /// Closes the onboarding screen and leaves the player on the map.
    /// </summary>
    public void CompleteOnboarding()
    {
        Onboarding.gameObject.SetActive(false);
        UpdateMap();
    }

    /// <summary>
    /// Played areas are complete, the next one is selected, the one after it is upcoming and the
    /// rest are not shown yet.
    /// </summary>
    private void UpdateMap()
    {
        int progress = PlatformManager.Instance.SelectedCampaignProgress;
        for (int i = 0; i < WateringHoles.Length; i++)
        {
            CampaignMapInteractableObject.CampaignMapInteractableObjectStates state = CampaignMapInteractableObject.CampaignMapInteractableObjectStates.Future;
            if (i < progress)
            {
                state = CampaignMapInteractableObject.CampaignMapInteractableObjectStates.Complete;
            }
            else if (i == progress)
            {
                state = CampaignMapInteractableObject.CampaignMapInteractableObjectStates.DiscoveredAndSelected;
            }
            else if (i == progress + 1)
            {
                state = CampaignMapInteractableObject.CampaignMapInteractableObjectStates.Upcoming;
            }
            WateringHoles[i].CampaignMapInteractableObjectState = state;
            WateringHoles[i].UpdateInteractable();
        }
    }
}
