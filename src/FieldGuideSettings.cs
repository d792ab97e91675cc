/*
 * Sets up the shared settings panel for the field guide screen. In Awake it loads localized button
 * sprites, restores the slider positions, rebuilds the quality list, and hides the resolution,
 * fullscreen, AI and single-click controls. Its quit override chooses the dialog message and then
 * hands off to the shared quit flow.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;

public sealed class FieldGuideSettings : CommonSettings
{
    private const string IMAGE_PATH = "Image_Path";
    private void Awake()
    {
        // _initializing stays raised for the whole setup, so slider and dropdown values written
        // here are not treated as user changes by the base handlers. It must be cleared at the
        // end, or every later change would be ignored.
        _initializing = true;

        // Each path includes the localized IMAGE_PATH prefix. These four sprites and the two hover
        // states built below are the ones SetFullScreenButtonLook swaps between.
        _fullscreenOffDefault = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Settings/Button_Fullscreen_Off_Default");
        _fullscreenOffHover = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Settings/Button_Fullscreen_Off_Hover");
        _fullscreenOnDefault = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Settings/Button_Fullscreen_On_Default");
        _fullscreenOnHover = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Settings/Button_Fullscreen_On_Hover");
        _offState = new SpriteState() { highlightedSprite = _fullscreenOffHover };
        _onState = new SpriteState() { highlightedSprite = _fullscreenOnHover };

        AdvancedButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Settings/Button_Advanced_Settings_Default");
        AdvancedButton.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Settings/Button_Advanced_Settings_Hover") };

        ReturnButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Back_Default");
        ReturnButton.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Account/Button_Back_Hover") };

        FeedbackButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Settings/Button_Feedback_Default");
        FeedbackButton.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Settings/Button_Feedback_Hover") };

        // Slider positions are restored from the stored volumes. The mixer itself is set in the
        // base Start.
        MusicSlider.value = PlatformManager.Instance.MusicVolume;
        SFXSlider.value = PlatformManager.Instance.SFXVolume;

        ResetResolutions(Screen.fullScreen);

        // The entries are added in Low, Medium, High order. OnQualityChange passes the chosen
        // index straight to QualitySettings, so this order must match the project's quality level
        // indices.
        QualityDropdown.ClearOptions();
        List<string> qualityOptions = new List<string>();
        qualityOptions.Add(LocalizationManager.GetTermTranslation("Quality_Low"));
        qualityOptions.Add(LocalizationManager.GetTermTranslation("Quality_Medium"));
        qualityOptions.Add(LocalizationManager.GetTermTranslation("Quality_High"));
        QualityDropdown.AddOptions(qualityOptions);

        if (AIPlaysFaceUp != null)
        {
            AIPlaysFaceUp.gameObject.SetActive(false);
        }
        // On this screen the resolution and fullscreen controls are hidden, so their confirm flow
        // cannot be started from them.
        ResolutionLabel.gameObject.SetActive(false);
        ResolutionDropdown.gameObject.SetActive(false);
        FullscreenButton.gameObject.SetActive(false);

        QuitButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Settings/Button_Quit_Default");
        QuitButton.spriteState = new SpriteState() { highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Settings/Button_Quit_Hover") };

        SingleClickToggle.gameObject.SetActive(false);
        _initializing = false;
    }

    /// <summary>
    /// Chooses the dialog text before the base method shows it: matchmaking first, then private
    /// game, otherwise the general leave-or-quit term.
    /// </summary>
    public override void OnQuitClick()
    {
        if (PlatformManager.Instance.InMatchmaker)
        {
            _leavingMessage = LEAVE_MATCH;
        }
        else if (PlatformManager.Instance.InPrivateGame)
        {
            _leavingMessage = LEAVE_PRIVATE;
        }
        else
        {
            _leavingMessage = LEAVE_CONFIRM;
        }
        base.OnQuitClick();
    }
}
