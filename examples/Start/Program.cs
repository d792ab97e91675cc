/*
 * Starts the game once without a player: sets the scene list, creates the manager, steps frames
 * until the active scene leaves the initialization index, then prints the session and profile
 * values; the exit code is 0 when a scene loaded and 1 when none did.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// The host's part of scene 0: makes the PlatformManager object, runs frames until the first scene
// is loaded and prints what the player would meet.
public static class Program
{
    public static int Main()
    {
        SceneManager.SetBuildScenes("Initialization", "Loading", "Menu", "Game", "Campaign");
        // Read before the PlatformManager is created, so the answer reflects the disk as an
        // earlier start left it.
        bool saved = Core.API.EvoSaveState.DoesSaveFileExist;
        PlatformManager manager = new GameObject("PlatformManager").AddComponent<PlatformManager>();
        // Built right after creation and before any frame runs, so it shows the profile values as
        // first loaded.
        string savedProfile = saved ? " (the save held " + manager.ProfilePicture + "/" + manager.ProfileColor + ")" : " (no save yet)";

        // The 3000 limit bounds the wait; loaded stays false when the active scene never leaves
        // the initialization index.
        bool loaded = FrameRunner.RunUntil(() => SceneManager.GetActiveScene().buildIndex != PlatformManager.INITIALIZATION_SCENE, 3000);
        // One more second of frames runs before anything is read.
        FrameRunner.RunSeconds(1f);

        Scene scene = SceneManager.GetActiveScene();
        Console.WriteLine("Data folder:      " + Application.persistentDataPath);
        Console.WriteLine("Scene loaded:     " + (loaded ? scene.buildIndex + " (" + scene.name + ")" : "none"));
        Console.WriteLine("Logged in:        " + (manager.IsLoggedIn ? "yes, PlayFab id " + manager.MyPlayFabID : "no, " + manager.PlayFabErrorMessage));
        Console.WriteLine("TutorialProgress: " + manager.TutorialProgress);
        Console.WriteLine("Onboarded:        " + manager.Onboarded);
        Console.WriteLine("ProfilePicture:   " + manager.ProfilePicture);
        Console.WriteLine("ProfileColor:     " + manager.ProfileColor);
        Console.WriteLine("Save at start:    " + (saved ? "read from the previous start" : "new") + savedProfile);
        // Non-zero exit code when no scene was loaded.
        return loaded ? 0 : 1;
    }
}
