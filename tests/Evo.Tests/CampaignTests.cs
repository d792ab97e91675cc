/*
 * Plays the campaign map's first-run flows against PlatformManager: trailer, novice or experienced
 * choice, login, password reset, onboarding registration and naming, and level loading, plus the
 * biome selector, nameplates and the demo ending. Every time PlatformManager loads the campaign
 * scene, BuildCampaignScene builds the map's objects from code and stores the new
 * CampaignMapInteractions in _map, so tests reach the map through that field after each load.
 * NewPlayer, Restart, FirstRunChoice and Onboarding build on one another to give the common
 * starting points. The class runs in the FrameRunner collection, and Dispose unhooks the scene
 * handler once a test ends.
 */
using System;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using States = CampaignMapInteractableObject.CampaignMapInteractableObjectStates;
using static SceneParts;

/// <summary>
/// The campaign map scene, built as the scene holds it whenever PlatformManager loads it,
/// with PlatformManager and the stand-ins behind it.
/// </summary>
[Collection("FrameRunner")]
public class CampaignTests : IDisposable
{
    /// <summary>
    /// Edge colours given to every watering hole; the marker checks compare the materials against
    /// them.
    /// </summary>
    private static readonly Color Grey = new Color(0.5f, 0.5f, 0.5f), Yellow = new Color(1f, 0.9f, 0f);

    /// <summary>
    /// Replaced on every campaign scene load, so a reference kept from before a reload points at
    /// the old map.
    /// </summary>
    private CampaignMapInteractions _map;

    private static PlatformManager PM => PlatformManager.Instance;

    public void Dispose()
    {
        // Each test gets a new instance that hooks this handler in NewPlayer, so it has to come
        // off here or later tests would build maps for it.
        SceneManager.sceneLoaded -= BuildCampaignScene;
    }

    /// <summary>A new device, started as a new player: it lands offline on the campaign map.</summary>
    private void NewPlayer()
    {
        FrameRunner.Reset();
        SceneManager.sceneLoaded += BuildCampaignScene;
        // A new data folder and device id leave no save, so the boot treats this as a new player
        // and lands on the campaign map.
        Application.persistentDataPath = Directory.CreateTempSubdirectory("campaign").FullName;
        AndroidDevice.Id = "campaign-device";
        Restart(PlatformManager.CAMPAIGN_SCENE);
    }

    /// <summary>The game started again on the same device and data (a new process, the server keeps its accounts).</summary>
    private void Restart(int expectedScene)
    {
        // HasViewed is static and outlives a boot in one process, so it is cleared through
        // reflection to let the trailer play again.
        typeof(TrailerViewer).GetProperty("HasViewed").SetValue(null, false);
        StartTests.Boot();
        // The first scene the boot loads must match: the campaign map for a new or unfinished
        // player, the menu once onboarded.
        Assert.Equal(expectedScene, StartTests.FirstScene());
    }

    private void BuildCampaignScene(Scene scene, LoadSceneMode mode)
    {
        // Only the campaign scene gets a map; other loads pass through.
        if (scene.buildIndex != PlatformManager.CAMPAIGN_SCENE)
        {
            return;
        }
        _map = Make<CampaignMapInteractions>("CampaignMap");
        _map.gameObject.AddComponent<CampaignLevelLoad>();
        _map.Trailer = Make<TrailerViewer>("Trailer", _map);
        // The clip is cut from the default 30 seconds to 3 so that its end falls within the
        // trailer test's wait.
        _map.Trailer.VideoPlayer.length = 3.0;
        _map.InitialScreen = Make<CampaignInitialScreen>("InitialScreen", _map);
        _map.Onboarding = Make<OnboardingScreen>("Onboarding", _map);
        _map.Paywall = Make<PaywallScreen>("Paywall", _map);
        // Twelve watering holes; a hole's index is the area it marks, e.g. hole 4 is selected once
        // areas 0 to 3 are complete.
        _map.WateringHoles = Enumerable.Range(0, 12).Select(i => WateringHole(i, _map.transform)).ToArray();
        // Activated last so the map's start-up code sees every reference set.
        _map.gameObject.SetActive(true);
    }

    private static CampaignMapInteractableObject WateringHole(int index, Transform parent)
    {
        // The MeshRenderer and BoxCollider are what state changes switch on and off; the Glow
        // child is the highlight read through GetChild(0).
        GameObject go = new GameObject("WateringHole" + index, typeof(MeshRenderer), typeof(BoxCollider));
        go.transform.SetParent(parent);
        new GameObject("Glow", typeof(MeshRenderer)).transform.SetParent(go.transform);
        CampaignMapInteractableObject hole = go.AddComponent<CampaignMapInteractableObject>();
        hole.NormalEdgeColor = Grey;
        hole.HighlightedEdgeColor = Yellow;
        return hole;
    }

    /// <summary>A new player past the trailer, facing the first-run choice.</summary>
    private CampaignInitialScreen FirstRunChoice()
    {
        NewPlayer();
        // Skipping the trailer brings up the first-run choice straight away.
        _map.Trailer.OnSkipVideo();
        Assert.True(_map.InitialScreen.gameObject.activeSelf);
        return _map.InitialScreen;
    }

    /// <summary>A player who chose "experienced", started again: the map shows onboarding.</summary>
    private OnboardingScreen Onboarding()
    {
        FirstRunChoice().OnYesClick();
        FrameRunner.Step();
        Restart(PlatformManager.CAMPAIGN_SCENE);
        // A restart after the experienced choice returns to the campaign map with onboarding shown
        // and the trailer hidden.
        Assert.True(_map.Onboarding.gameObject.activeSelf);
        Assert.False(_map.Trailer.gameObject.activeSelf);
        return _map.Onboarding;
    }

    private static void AddAnn()
    {
        // Puts Ann straight onto the server so logins and resets find an account without
        // registering first.
        PlayFabServer.Accounts.Add(new PlayFabAccount { PlayFabId = "ANN", Email = "ann@mail.org", Password = "secret1", DisplayName = "Ann" });
    }

    [Fact]
    public void TrailerPlaysWhenVideoAndSongAreReadyAndItsEndLeadsToTheFirstRunChoice()
    {
        NewPlayer();
        TrailerViewer trailer = _map.Trailer;

        Assert.True(trailer.gameObject.activeSelf);
        // HasViewed is set as soon as the trailer starts.
        Assert.True(TrailerViewer.HasViewed);
        Assert.True(trailer.VideoPlayer.isPlaying);
        Assert.Equal(Color.white, trailer.VideoViewer.color);
        Assert.Equal("Trailer", MasterAudio.PlayingPlaylists["MainMenuPlaylist"]);
        Assert.True(MasterAudio.IsSoundGroupPlaying("Trailer VO"));
        Assert.False(_map.InitialScreen.gameObject.activeSelf);

        // With the 3-second clip, its end stops the voice-over, turns off the video image and
        // shows the first-run choice.
        Assert.True(Until(() => !trailer.VideoPlayer.isPlaying));
        Assert.False(MasterAudio.IsSoundGroupPlaying("Trailer VO"));
        Assert.False(trailer.VideoViewer.enabled);
        Assert.True(_map.InitialScreen.gameObject.activeSelf);
        // About a second after the end, the shade has faded to clear and the trailer object is
        // off.
        FrameRunner.RunSeconds(1.1f);
        Assert.Equal(Color.clear, trailer.Shade.color);
        Assert.False(trailer.gameObject.activeSelf);
    }

    [Fact]
    public void NoviceChoiceSelectsTheFirstTutorialArea()
    {
        CampaignInitialScreen screen = FirstRunChoice();
        screen.OnNoClick();
        FrameRunner.Step();

        // Unity's bool conversion is false for a destroyed object, so this checks the screen
        // destroyed itself within the stepped frame.
        Assert.False(screen);
        Assert.Equal(0, PM.TutorialProgress);
        Assert.Equal(EvoSequence.SequenceType.Tutorial, PM.SelectedSequenceType);
        // Novice: progress 0, the first hole selected, the second upcoming and the rest in the
        // future.
        Assert.Equal(States.DiscoveredAndSelected, _map.WateringHoles[0].CampaignMapInteractableObjectState);
        Assert.Equal(States.Upcoming, _map.WateringHoles[1].CampaignMapInteractableObjectState);
        Assert.Equal(States.Future, _map.WateringHoles[2].CampaignMapInteractableObjectState);
    }

    [Fact]
    public void ExperiencedChoiceMovesPastTheTutorialAndMapMarkersShowIt()
    {
        CampaignInitialScreen screen = FirstRunChoice();
        screen.OnYesClick();
        FrameRunner.Step();

        Assert.False(screen);
        // Experienced: progress 4 with 3 cached, so holes 0 to 3 are complete and hole 4 is
        // selected.
        Assert.Equal(4, PM.TutorialProgress);
        Assert.Equal(3, PM.TutorialProgressCached);
        CampaignMapInteractableObject[] holes = _map.WateringHoles;
        Assert.All(holes.Take(4), h => Assert.Equal(States.Complete, h.CampaignMapInteractableObjectState));
        Material done = holes[3].GetComponent<MeshRenderer>().material;
        // Complete holes are desaturated with the grey edge and no glow, yet stay clickable.
        Assert.Equal(0.75f, done.GetFloat("_Desaturate"));
        Assert.Equal(Grey, done.GetColor("_EdgeNormal"));
        Assert.False(holes[3].transform.GetChild(0).GetComponent<MeshRenderer>().enabled);
        Assert.True(holes[3].GetComponent<BoxCollider>().enabled);

        Material next = holes[4].GetComponent<MeshRenderer>().material;
        Assert.Equal(States.DiscoveredAndSelected, holes[4].CampaignMapInteractableObjectState);
        Assert.Equal(1f, next.GetFloat("_RippleAmount"));
        Assert.Equal(Yellow, next.GetColor("_EdgeNormal"));
        Assert.True(holes[4].transform.GetChild(0).GetComponent<MeshRenderer>().enabled);

        // Hole 5, the next area, shows as discovered but can't be clicked; hole 6 is hidden
        // altogether.
        Assert.Equal(1f, holes[5].GetComponent<MeshRenderer>().material.GetFloat("_DiscoveredUndiscovered"));
        Assert.False(holes[5].GetComponent<BoxCollider>().enabled);
        Assert.True(holes[5].GetComponent<MeshRenderer>().enabled);
        Assert.False(holes[6].GetComponent<MeshRenderer>().enabled);
        Assert.False(holes[6].GetComponent<BoxCollider>().enabled);

        // Setting Locked by hand and refreshing shows hole 6 and makes it clickable again.
        holes[6].CampaignMapInteractableObjectState = States.Locked;
        holes[6].UpdateInteractable();
        Assert.True(holes[6].GetComponent<MeshRenderer>().enabled);
        Assert.True(holes[6].GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void FirstRunLoginNeedsEmailAndPasswordAndShowsTheServersError()
    {
        CampaignInitialScreen screen = FirstRunChoice();
        AddAnn();
        screen.OnLoginPanelClick();

        // Empty fields are caught on the screen itself: nothing is sent and no login happens.
        screen.OnAccountLogin();
        Assert.Equal("Please enter your email address.", screen.LoginErrorText.text);
        Assert.Equal(1f, screen.LoginErrorText.color.a);
        screen.EmailLogin = "ann@mail.org";
        screen.OnAccountLogin();
        Assert.Equal("Please enter your password.", screen.LoginErrorText.text);
        FrameRunner.Run(5);
        Assert.False(PM.IsLoggedIn);

        // A wrong password hides the login button while the request runs and shows the server's
        // message when it fails.
        screen.PasswordLogin = "wrong99";
        screen.OnAccountLogin();
        Assert.False(screen.LoginButton.activeSelf);
        Assert.True(Until(() => screen.LoginButton.activeSelf));
        Assert.NotEmpty(screen.LoginErrorText.text);
        Assert.Equal(PM.PlayFabErrorMessage, screen.LoginErrorText.text);
        Assert.False(PM.IsLoggedIn);
        // The error fades to transparent after about 5 seconds.
        FrameRunner.RunSeconds(5.1f);
        Assert.Equal(0f, screen.LoginErrorText.color.a);
    }

    [Fact]
    public void FirstRunLoginOfAnExistingPlayerSkipsTheTutorialAndOpensTheMenu()
    {
        CampaignInitialScreen screen = FirstRunChoice();
        AddAnn();
        CreatureCreatorDatabase hers = new CreatureCreatorDatabase();
        hers.CreatureCreatorData[5].IsUnlocked = true;
        (PlayFabServer.Accounts[0].Data["creature_creator_database"], PlayFabServer.Accounts[0].DataVersion) = (JsonUtility.ToJson(hers), 2u);
        // This device's creatures, read already (as a game's end reads them), give way to the account's.
        Assert.False(PM.CreatureCreatorDatabase.CreatureCreatorData[5].IsUnlocked);
        screen.OnLoginPanelClick();
        screen.EmailLogin = "ann@mail.org";
        screen.PasswordLogin = "secret1";
        screen.OnAccountLogin();

        // An existing player's login ends the first run: the account's creatures replace this
        // device's, onboarding counts as done and the tutorial is set past, with no sequence
        // selected.
        Assert.True(Until(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.MENU_SCENE));
        Assert.True(PM.CreatureCreatorDatabase.CreatureCreatorData[5].IsUnlocked);
        Assert.True(PM.IsLoggedIn);
        Assert.True(PM.Onboarded);
        Assert.Equal(4, PM.TutorialProgress);
        Assert.Equal(3, PM.TutorialProgressCached);
        Assert.Equal(EvoSequence.SequenceType.None, PM.SelectedSequenceType);
    }

    [Fact]
    public void FirstRunResetPanelSendsTheRecoveryEmail()
    {
        CampaignInitialScreen screen = FirstRunChoice();
        AddAnn();
        screen.OnResetPanelClick();
        Assert.True(screen.ResetPanel.activeSelf);

        screen.OnResetPassword();
        // An empty address is caught on the screen without a request.
        Assert.Equal("Please enter your email address.", screen.ResetErrorText.text);
        screen.ResetEmailField.text = screen.EmailReset = "ann@mail.org";
        screen.OnResetPassword();
        // The reset button hides while the request is out.
        Assert.False(screen.ResetButton.gameObject.activeSelf);

        Assert.True(Until(() => screen.ResetButton.gameObject.activeSelf));
        Assert.Equal(new[] { "ann@mail.org" }, PlayFabServer.RecoveryEmails);
        Assert.True(screen.ResetBackButton.gameObject.activeSelf);
        // A sent email clears the field and switches the instructions to the sent term.
        Assert.Equal("", screen.ResetEmailField.text);
        Assert.Equal("Password_Sent", screen.ResetInstructions.Term);
        // The reset timer counts down once the error shown before has gone.
        FrameRunner.RunSeconds(10.1f);
        // After the timer the instructions go back to the reset term.
        Assert.Equal("Password_Reset", screen.ResetInstructions.Term);

        // An address with no account: the server's error shows and the buttons come back.
        screen.EmailReset = "bob@mail.org";
        screen.OnResetPassword();
        Assert.True(Until(() => screen.ResetButton.gameObject.activeSelf));
        Assert.Equal(PM.PlayFabErrorMessage, screen.ResetErrorText.text);
        Assert.Equal(1f, screen.ResetErrorText.color.a);
    }

    [Fact]
    public void OnboardingResetPanelSaysTheEmailWasSentThenShowsTheInstructions()
    {
        OnboardingScreen screen = Onboarding();
        AddAnn();
        screen.OnResetSelect();
        screen.EmailReset = "ann@mail.org";
        screen.OnResetPassword();
        Assert.True(Until(() => screen.ResetButton.gameObject.activeSelf));
        Assert.Equal("Password_Sent", screen.ResetInstructions.Term);
        // Unlike the first-run screen, onboarding's timer restores the instructions after 5
        // seconds without clearing what was typed in the meantime.
        screen.ResetEmailField.text = "bob@mail.org";
        FrameRunner.RunSeconds(5.1f);
        Assert.Equal("Password_Reset", screen.ResetInstructions.Term);
        Assert.Equal("bob@mail.org", screen.ResetEmailField.text);
        // An address with no account shows the server's error.
        screen.EmailReset = "zed@mail.org";
        screen.OnResetPassword();
        Assert.True(Until(() => screen.ResetButton.gameObject.activeSelf));
        Assert.Equal(PM.PlayFabErrorMessage, screen.ResetErrorText.text);
    }

    [Fact]
    public void OnboardingRegistrationChecksEmailAndPasswordBeforeSending()
    {
        OnboardingScreen screen = Onboarding();

        screen.OnCreateAccount();
        Assert.Equal("Please enter your email address.", screen.RegisterError.text);
        screen.EmailRegister = "ann@mail";
        screen.OnCreateAccount();
        // Registration, login and reset all check the address's form on the screen: "ann@mail" and
        // "ann" are rejected before sending.
        Assert.Equal("Please enter a valid email address.", screen.RegisterError.text);
        screen.EmailRegister = "ann@mail.org";
        screen.OnCreateAccount();
        Assert.Equal("Please enter your password.", screen.RegisterError.text);

        screen.OnLogin();
        screen.EmailLogin = "ann";
        screen.OnAccountLogin();
        Assert.Equal("Please enter a valid email address.", screen.LoginErrorText.text);
        screen.OnResetSelect();
        screen.EmailReset = "ann";
        screen.OnResetPassword();
        Assert.Equal("Please enter a valid email address.", screen.ResetErrorText.text);

        // After further frames nothing has reached the server and the register button was never
        // hidden.
        FrameRunner.Run(10);
        Assert.Empty(PlayFabServer.Accounts);
        Assert.Empty(PlayFabServer.RecoveryEmails);
        Assert.True(screen.RegisterButton.gameObject.activeSelf);
    }

    [Fact]
    public void OnboardingWithABadThenGoodEmailAndANameIsSavedAndReadBackByTheNextStart()
    {
        OnboardingScreen screen = Onboarding();
        Assert.True(screen.EmailPanel.activeSelf);
        screen.PasswordRegister = "secret1";
        screen.EmailRegister = "ann.mail.org";
        // The address without @ fails the screen's check before anything is sent.
        screen.OnCreateAccount();
        Assert.Equal("Please enter a valid email address.", screen.RegisterError.text);

        screen.EmailRegister = "ann@mail.org";
        screen.OnCreateAccount();
        // Skip hides while the account is being made; success moves on to the name panel.
        Assert.False(screen.SkipButton.gameObject.activeSelf);
        Assert.True(Until(() => screen.NamePanel.activeSelf));
        Assert.False(screen.EmailPanel.activeSelf);
        Assert.True(PM.IsLoggedIn);
        PlayFabAccount account = Assert.Single(PlayFabServer.Accounts);
        Assert.Equal("ann@mail.org", account.Email);
        // A new account isn't unlocked, so the paywall opens and has to be closed to go on.
        Assert.False(PM.PlatformUnlocked);
        Assert.True(_map.Paywall.gameObject.activeSelf);
        _map.Paywall.OnClose();

        screen.NameField.text = "Ann";
        // The name becomes the account's display name and the check mark shows.
        screen.OnNameSubmit();
        Assert.True(Until(() => screen.NameContinue.gameObject.activeSelf));
        Assert.Equal("Ann", account.DisplayName);
        Assert.True(screen.NameCheck.enabled);
        screen.OnNameContinue();
        Assert.Equal("Welcome to the field, Ann", screen.ConfirmText.text);
        Assert.True(PM.Onboarded);
        screen.OnNotificationContinue();
        Assert.True(screen.ConfirmPanel.activeSelf);
        screen.OnConfirmContinue();
        // The confirm step closes onboarding and leaves hole 4 selected on the same map.
        FrameRunner.Run(5);

        Assert.False(screen);
        Assert.Equal(PlatformManager.CAMPAIGN_SCENE, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(States.DiscoveredAndSelected, _map.WateringHoles[4].CampaignMapInteractableObjectState);

        // With onboarding saved, the next start opens the menu, logged in.
        Restart(PlatformManager.MENU_SCENE);
        Assert.True(PM.Onboarded);
        Assert.True(PM.IsLoggedIn);
    }

    [Fact]
    public void SkippingTheEmailMakesTheAccountAtTheNameAndTakenOrProfaneNamesShowTheirError()
    {
        OnboardingScreen screen = Onboarding();
        // Bob's account on the server makes "Bob" a taken name.
        PlayFabServer.Accounts.Add(new PlayFabAccount { PlayFabId = "BOB", DisplayName = "Bob" });
        // Skipping the email opens the name panel at once and, as with registration, the paywall.
        screen.OnSkip();
        Assert.True(screen.NamePanel.activeSelf);
        Assert.True(_map.Paywall.gameObject.activeSelf);

        // An empty name sets the term Error_0000 without any request.
        screen.OnDisplayNameChange("");
        Assert.Equal("Error_0000", screen.NameError.Term);
        screen.NameField.text = "Bob";
        screen.OnNameSubmit();
        Assert.True(Until(() => screen.NameSubmit.gameObject.activeSelf));
        Assert.True(PM.IsLoggedIn);
        // Submitting a name made the account: there are now two, Bob's and this one.
        Assert.Equal(2, PlayFabServer.Accounts.Count);
        Assert.Equal("Onboarding_Name_Error", screen.NameError.Term);
        Assert.False(screen.NameContinue.gameObject.activeSelf);

        screen.NameField.text = "Shithead";
        screen.OnNameSubmit();
        Assert.True(Until(() => screen.NameSubmit.gameObject.activeSelf));
        Assert.Equal("Onboarding_Name_Profane", screen.NameError.Term);
        // Adding a text component lets the test read the message shown for the two-letter name,
        // which falls under the 3-character minimum.
        TextMeshProUGUI shown = screen.NameError.gameObject.AddComponent<TextMeshProUGUI>();
        screen.NameField.text = "Al";
        screen.OnNameSubmit();
        Assert.True(Until(() => screen.NameSubmit.gameObject.activeSelf));
        Assert.Equal("Display names must be between 3 and 25 characters.", shown.text);
        // Onboarding stays unfinished while no name has been accepted.
        Assert.False(PM.Onboarded);
    }

    [Fact]
    public void OnboardingMainMenuButtonLoadsTheMenu()
    {
        OnboardingScreen screen = Onboarding();
        screen.OnConfirmMainMenu();
        Assert.True(Until(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.MENU_SCENE));
    }

    [Fact]
    public void WateringHoleLevelSetsTheTutorialSequenceAndLoadsThePlaySpace()
    {
        NewPlayer();
        // Level 2 selects tutorial sequence 2, part 0, then goes through the loading scene to the
        // game scene.
        _map.GetComponent<CampaignLevelLoad>().LoadLevel(2);

        Assert.Equal(EvoSequence.SequenceType.Tutorial, PM.SelectedSequenceType);
        Assert.Equal(2, PM.SelectedSequenceIndex);
        Assert.Equal(0, PM.SelectedSequencePart);
        Assert.True(Until(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.LOADING_SCENE));
        // Out of a live game the scene activates without waiting for the loading screen.
        Assert.True(Until(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.GAME_SCENE));
    }

    [Fact]
    public void BiomeSetIsLoadedUnderTheSelectorWithItsAmbienceAndBareBonesAtLowQuality()
    {
        NewPlayer();
        // Jungle is chosen before the selector starts, so its first frame loads that set.
        PM.SelectedBiome = Biome.Jungle;
        DynamicTerrain terrain = new GameObject("Terrain").AddComponent<DynamicTerrain>();
        GameObject go = new GameObject("Biome");
        // Kept inactive until DynamicTerrainControl is set, so the selector's start-up sees the
        // terrain.
        go.SetActive(false);
        BiomeSelector selector = go.AddComponent<BiomeSelector>();
        selector.DynamicTerrainControl = terrain;
        go.SetActive(true);
        FrameRunner.Step();

        BiomeDataSet jungle = go.GetComponentInChildren<BiomeDataSet>();
        Assert.Equal("Biome_Jungle(Clone)", jungle.name);
        Assert.False(jungle.IsBareBones);
        Assert.True(MasterAudio.IsSoundGroupPlaying("Ambience Jungle"));
        Assert.True(MasterAudio.IsSoundGroupPlaying("Ambience Water"));
        // The jungle set hands its terrain renderer to the terrain control.
        Assert.Same(jungle.TerrainRenderer, terrain.TerrainRenderer);
        Transform grass = jungle.DynamicPlants.GetChild(0);
        Assert.True(grass.gameObject.activeInHierarchy);

        // At quality level 0 the next biome is bare-bones: plants and effects off, and the terrain
        // control's renderer cleared.
        QualitySettings.SetQualityLevel(0);
        selector.SwitchBiome((int)Biome.Desert);
        FrameRunner.Step();

        BiomeDataSet desert = Assert.Single(go.GetComponentsInChildren<BiomeDataSet>(true));
        Assert.Equal("Biome_Desert(Clone)", desert.name);
        Assert.True(desert.IsBareBones);
        Assert.Equal("BareBonesTerrain", desert.TerrainRenderer.material.name);
        Assert.False(desert.DynamicPlants.gameObject.activeSelf);
        Assert.False(desert.StaticPlants.gameObject.activeSelf);
        Assert.False(desert.Effects.gameObject.activeSelf);
        Assert.Null(terrain.TerrainRenderer);
        Assert.False(terrain.DynamicPlantsEnabled);
        // Switching replaces the old set and starts the desert ambience; the water ambience,
        // already playing, isn't played a second time.
        Assert.Equal(1, MasterAudio.PlayedSounds.Count(s => s == "Ambience Water"));
        Assert.Contains("Ambience Desert", MasterAudio.PlayedSounds);
    }

    [Fact]
    public void NameplatesFollowTheCameraAspectAndSlide()
    {
        NewPlayer();
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        GameObject go = new GameObject("Nameplates");
        go.SetActive(false);
        AspectRatioAdjuster adjuster = go.AddComponent<AspectRatioAdjuster>();
        adjuster.LeftObject = new GameObject("Left").transform;
        adjuster.RightObject = new GameObject("Right").transform;
        // Five sets with NormalDistance 10 to 14 and ZoomDistance 20 to 24, so each position shows
        // which set was picked.
        adjuster.AspectRatioDataSets = Enumerable.Range(0, 5).Select(i => new AspectRatioData { NormalDistance = 10 + i, ZoomDistance = 20 + i }).ToArray();
        go.SetActive(true);

        // The default screen picks set 2: left at +12, right mirrored at -12.
        Assert.Equal(2, adjuster.AspectRatioTypeIndex);
        Assert.Equal(12f, adjuster.LeftObject.localPosition.x);
        Assert.Equal(-12f, adjuster.RightObject.localPosition.x);

        // At 1024x768 (4:3), set 0 is picked and the left plate moves to 10.
        Screen.SetResolution(1024, 768, true);
        FrameRunner.Step();
        Assert.Equal(0, adjuster.AspectRatioTypeIndex);
        Assert.Equal(10f, adjuster.LeftObject.localPosition.x);

        // Sliding both for 0.5 seconds moves them to set 0's zoom distance of 20, mirrored on the
        // right.
        adjuster.ToggleLeftNameplateSlide(true, 0.5f);
        adjuster.ToggleRightNameplateSlide(true, 0.5f);
        FrameRunner.RunSeconds(0.6f);
        Assert.Equal(20f, adjuster.LeftObject.localPosition.x, 3);
        Assert.Equal(-20f, adjuster.RightObject.localPosition.x, 3);
    }

    [Fact]
    public void DemoEndingResetsToTheTutorialAndReloadsTheCampaignMap()
    {
        FirstRunChoice().OnYesClick();
        // Kept to tell when the map has been rebuilt, since each campaign load replaces _map.
        CampaignMapInteractions before = _map;
        DemoEndingScreen screen = Make<DemoEndingScreen>("DemoEnding", _map);
        // The demo ending resets the tutorial to 0 and selects tutorial sequence 0 before
        // reloading the campaign map.
        screen.OnContinueClick();

        Assert.Equal(0, PM.TutorialProgress);
        Assert.Equal(0, PM.TutorialProgressCached);
        Assert.Equal(EvoSequence.SequenceType.Tutorial, PM.SelectedSequenceType);
        Assert.Equal(0, PM.SelectedSequenceIndex);
        Assert.True(Until(() => _map != before && SceneManager.GetActiveScene().buildIndex == PlatformManager.CAMPAIGN_SCENE));
        // One frame after the reload, the first hole shows as selected again.
        FrameRunner.Step();
        Assert.Equal(States.DiscoveredAndSelected, _map.WateringHoles[0].CampaignMapInteractableObjectState);
    }
}
