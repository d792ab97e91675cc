using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's avatar picture over their primary and secondary colours, with markers for a friend
/// who is offline or busy.
/// </summary>
public class ColorAvatar : MonoBehaviour
{
    public Image AvatarImage;
    public Image PrimaryImage;
    public Image SecondaryImage;
    public GameObject OfflineMarker;
    public GameObject BusyMarker;

    private Graphic[] _graphics;
    private float _opacity = 1.0f;

    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Gathers the graphics that Opacity fades, for an avatar used before its Awake has run.
    /// </summary>
    public void Initialize()
    {
        _graphics = GetComponentsInChildren<Graphic>(true);
    }

    public void SetAvatar(Sprite avatar, Color primaryColor, Color secondaryColor)
    {
        AvatarImage.sprite = avatar;
        PrimaryImage.color = primaryColor;
        SecondaryImage.color = secondaryColor;
        // The new colours keep the current fade.
        Opacity = _opacity;
    }

    public float Opacity
    {
        get { return _opacity; }
        set
        {
            _opacity = value;
            if (_graphics == null)
            {
                Initialize();
            }
            foreach (Graphic graphic in _graphics)
            {
                Color color = graphic.color;
                color.a = _opacity;
                graphic.color = color;
            }
        }
    }

    public bool Offline
    {
        get { return OfflineMarker.activeSelf; }
        set { OfflineMarker.SetActive(value); }
    }

    public bool Busy
    {
        get { return BusyMarker.activeSelf; }
        set { BusyMarker.SetActive(value); }
    }
}
