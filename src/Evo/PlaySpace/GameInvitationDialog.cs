using TMPro;

namespace Evo.PlaySpace
{
    /// <summary>
    /// Offers the current private-game invitation during a single-player game. Accepting joins
    /// the private game, which PlaySpaceUI then leaves for through the menu.
    /// </summary>
    public class GameInvitationDialog : EvoBehavior
    {
        public TextMeshProUGUI HostNameText;

        public void InitializeDialog()
        {
            HostNameText.text = PlatformManager.Instance.CurrentInvitation.HostName;
            gameObject.SetActive(true);
        }

        public void OnAcceptClick()
        {
            gameObject.SetActive(false);
            PlatformManager.Instance.AcceptInvitation();
        }

        public void OnDeclineClick()
        {
            gameObject.SetActive(false);
            PlatformManager.Instance.DeclineInvitation();
        }
    }
}
