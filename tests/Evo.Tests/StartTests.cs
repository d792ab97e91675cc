/*
 * Drives the game's start through a frame runner: NewData gives each test a fresh temporary data
 * folder and a fixed device id, then Boot clears every root object, loads scene 0 and adds a new
 * PlatformManager, which stands for a restart on the same data. Boot also hooks LoadingScene so
 * the loading scene gets its script, and FirstScene waits until scene 0 is left and reports where
 * the game went. The tests share files, the PlayFab server's accounts and the frame runner, so
 * parallel runs are turned off for the assembly.
 */
using System.IO;
using System.Linq;
using Core.API;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The boot of scene 0, the platform login, the first scene and the quit.</summary>
public class StartTests
{
    internal static PlatformManager NewData()
    {
        FrameRunner.Reset();
        // A new temporary folder per call keeps one test's saves from reaching the next. The
        // device id is what the login test later finds as the account's Android link.
        Application.persistentDataPath = Directory.CreateTempSubdirectory("start").FullName;
        AndroidDevice.Id = "device-1";
        return Boot();
    }

    /// <summary>Scene 0 as the game is started again on the same data: the host makes PlatformManager.</summary>
    internal static PlatformManager Boot()
    {
        // The roots are gathered into a list first, and made distinct because many transforms
        // share a root, so destroying does not change what is being enumerated.
        foreach (GameObject kept in Object.FindObjectsOfType<Transform>().Select(t => t.root.gameObject).Distinct().ToList())
        {
            Object.Destroy(kept);
        }
        // Destroy takes effect at the frame's end, so one step clears the old objects before scene
        // 0 loads.
        FrameRunner.Step();
        AsyncOperation scene0 = SceneManager.LoadSceneAsync(PlatformManager.INITIALIZATION_SCENE);
        FrameRunner.RunUntil(() => scene0.isDone);
        // Removing before adding leaves exactly one handler however many times Boot runs, so a
        // loading scene never gets two LoadingScreens.
        SceneManager.sceneLoaded -= LoadingScene;
        SceneManager.sceneLoaded += LoadingScene;
        return new GameObject("PlatformManager").AddComponent<PlatformManager>();
    }

    /// <summary>The loading scene holds its script, which lets a held game scene go.</summary>
    private static void LoadingScene(Scene scene, LoadSceneMode mode)
    {
        // Only the loading scene's build index gets the script; any other scene is left alone.
        if (scene.buildIndex == PlatformManager.LOADING_SCENE)
        {
            new GameObject("Loading").AddComponent<LoadingScreen>();
        }
    }

    internal static int FirstScene()
    {
        // The test fails if scene 0 is still active after 600 frames. The extra second lets the
        // new scene settle before its index is read and its objects are checked.
        Assert.True(FrameRunner.RunUntil(() => SceneManager.GetActiveScene().buildIndex != PlatformManager.INITIALIZATION_SCENE, 600));
        FrameRunner.RunSeconds(1f);
        return SceneManager.GetActiveScene().buildIndex;
    }

    [Fact]
    public void AwakeBootsTheServicesAndKeepsThemAcrossScenes()
    {
        NewData();

        Assert.Equal(PlatformManager.ONESIGNAL_ID, OneSignal.AppId);
        Assert.Equal(Screen.width, PlayerPrefs.GetInt("NativeWidth"));
        Assert.Equal(Screen.height, PlayerPrefs.GetInt("NativeHeight"));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));

        // The fade image must be inactive again once the first scene has settled.
        FirstScene();
        Assert.NotNull(Object.FindObjectOfType<BackendManager>());
        Image fade = Object.FindObjectOfType<Canvas>().GetComponentInChildren<Image>(true);
        Assert.False(fade.gameObject.activeSelf);
    }

    [Fact]
    public void NewDeviceStartsOfflineOnTheCampaignMapWithARandomProfile()
    {
        PlatformManager manager = NewData();
        // Setting -1 puts both values out of range, so the range checks below pass only if the
        // start picks a new profile.
        manager.ProfilePicture = manager.ProfileColor = -1;

        Assert.Equal(PlatformManager.CAMPAIGN_SCENE, FirstScene());
        Assert.False(manager.IsLoggedIn);
        Assert.Equal(PlayFabErrorCode.AccountNotFound, manager.PlayFabErrorCode);
        Assert.Empty(PlayFabServer.Accounts);
        Assert.InRange(manager.ProfilePicture, 0, PlatformManager.PLAYER_AVATAR_COUNT - 1);
        Assert.InRange(manager.ProfileColor, 0, PlatformManager.PLAYER_COLOR_COUNT - 1);
        Assert.Equal(EvoSequence.SequenceType.Tutorial, manager.SelectedSequenceType);
    }

    [Fact]
    public void PlatformLoginMakesTheAccountWhenAskedAndFindsItOnTheNextStart()
    {
        PlatformManager manager = NewData();
        FirstScene();

        manager.Login(true);
        Assert.True(FrameRunner.RunUntil(() => manager.IsLoggedIn, 300));
        PlayFabAccount account = PlayFabServer.Accounts.Single();
        Assert.Equal("device-1", account.Links["Android"]);
        Assert.Equal(account.PlayFabId, manager.MyPlayFabID);

        // Booting again on the same folder and device id must find the account made above without
        // creating a second one.
        manager = Boot();
        FirstScene();
        Assert.True(manager.IsLoggedIn);
        Assert.Equal(account.PlayFabId, manager.MyPlayFabID);
    }

    [Fact]
    public void ARefusingServerStillLetsTheGameStartOffline()
    {
        PlatformManager manager = NewData();
        manager.TutorialProgress = 5;
        manager.Onboarded = true;
        // The server refuses only after the save holds progress 5 and onboarded, so the restart
        // reaches the menu while staying logged out.
        PlayFabServer.Refuse = true;

        manager = Boot();
        Assert.Equal(PlatformManager.MENU_SCENE, FirstScene());
        Assert.True(manager.HasPlayFabError);
        Assert.False(manager.IsLoggedIn);
    }

    [Fact]
    public void TheSaveDecidesTheFirstScene()
    {
        PlatformManager manager = NewData();
        FirstScene();
        manager.TutorialProgress = 2;
        manager.SelectedBiome = Biome.Desert;

        manager = Boot();
        // With progress 2 the start opens the game scene on tutorial sequence 2, and the saved
        // Desert biome is replaced by Pastoral. Progress 4 leads to the campaign map, and
        // onboarded leads to the menu.
        Assert.Equal(PlatformManager.GAME_SCENE, FirstScene());
        Assert.Equal(Biome.Pastoral, manager.SelectedBiome);
        Assert.Equal(EvoSequence.SequenceType.Tutorial, manager.SelectedSequenceType);
        Assert.Equal(2, manager.SelectedSequenceIndex);

        manager.TutorialProgress = 4;
        manager = Boot();
        Assert.Equal(PlatformManager.CAMPAIGN_SCENE, FirstScene());

        manager.Onboarded = true;
        manager = Boot();
        Assert.Equal(PlatformManager.MENU_SCENE, FirstScene());
    }

    [Fact]
    public void TheSaveKeepsWhatPlatformManagerSetsForTheNextStart()
    {
        PlatformManager manager = NewData();
        FirstScene();
        // Values set after the first scene must come back unchanged after a restart.
        manager.ProfilePicture = 7;
        manager.ProfileColor = 3;
        manager.TutorialProgress = 5;
        manager.Onboarded = true;

        manager = Boot();
        Assert.Equal(7, manager.ProfilePicture);
        Assert.Equal(3, manager.ProfileColor);
        Assert.Equal(5, manager.TutorialProgress);
        Assert.True(manager.Onboarded);
    }

    [Fact]
    public void QuitWaitsForTheBackendToDisconnect()
    {
        PlatformManager manager = NewData();
        FirstScene();
        manager.Login(true);
        BackendManager backend = Object.FindObjectOfType<BackendManager>();
        Assert.True(FrameRunner.RunUntil(() => backend.IsConnected, 300));

        manager.QuitGame();
        // Quitting is held back for one frame and again after 0.8 seconds. It then happens within
        // 60 frames, and only once the backend has disconnected.
        FrameRunner.Step();
        Assert.False(Application.HasQuit);
        FrameRunner.RunSeconds(0.8f);
        Assert.False(Application.HasQuit);
        Assert.True(FrameRunner.RunUntil(() => Application.HasQuit, 60));
        Assert.False(backend.IsConnected);
    }
}
