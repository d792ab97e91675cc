using UnityEngine;

/// <summary>
/// The loading scene's script. PlatformManager holds a live game's scene activation back at 0.9;
/// once the scene is loaded that far this lets it go.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    private const float READY_PROGRESS = 0.9f;

    private void Update()
    {
        if (PlatformManager.Instance.LoadProgress >= READY_PROGRESS && !PlatformManager.Instance.LoadAllowSceneActivation)
        {
            PlatformManager.Instance.LoadAllowSceneActivation = true;
        }
    }
}
