using UnityEngine;

namespace Evo.FieldGuide
{
    /// <summary>
    /// The online scroll. It opens on the multiplayer page, or on the private lobby when
    /// OpenToPrivateLobby is set. The matchmaker that OpenToMatchmaker names has no page here, so
    /// that flag is only held.
    /// </summary>
    public class FieldGuideOnlineScroll : FieldGuideScroll
    {
        public FieldGuideMultiplayer MultiplayerScreen;
        public FieldGuidePrivateLobby PrivateLobbyScreen;

        [HideInInspector]
        public bool OpenToMatchmaker;
        [HideInInspector]
        public bool OpenToPrivateLobby;

        public override void OnOpenTween()
        {
            MultiplayerScreen.SetPageVisible(!OpenToPrivateLobby);
            PrivateLobbyScreen.SetPageVisible(OpenToPrivateLobby);
        }
    }
}
