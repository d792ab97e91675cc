/*
 * Tab-bar handlers: most switch the manager from its current page to a target page's PageData
 * through ChangeMenu, the store tab opens the paywall, and the awards tab does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evo.FieldGuide
{
    public class FieldGuideTabs : MonoBehaviour
    {
        public FieldGuideManager Manager;
        public Image StoreTabButton;

        private void Awake()
        {
            // The store tab shows only while the platform is not unlocked.
            StoreTabButton.gameObject.SetActive(!PlatformManager.Instance.PlatformUnlocked);
        }

        public void MainMenuTab()
        {
            Manager.ChangeMenu(Manager.CurrentFieldGuidePage, Manager.MainMenu.PageData);
        }

        public void AccountTab()
        {
            Manager.ChangeMenu(Manager.CurrentFieldGuidePage, Manager.AccountManagement.PageData);
        }

        public void DiscoveryTab()
        {
            Manager.ChangeMenu(Manager.CurrentFieldGuidePage, Manager.DiscoveryManagerment.PageData);
        }

        public void FriendsTab()
        {
            Manager.ChangeMenu(Manager.CurrentFieldGuidePage, Manager.FriendsManagement.PageData);
        }

        public void AwardsTab()
        {

        }

        public void StoreTab()
        {
            Manager.ShowPaywall();
        }

        public void HelpTab()
        {
            Manager.ChangeMenu(Manager.CurrentFieldGuidePage, Manager.HelpPage.PageData);
        }

        public void ChatTab()
        {
            Manager.ChangeMenu(Manager.CurrentFieldGuidePage, Manager.ChatPage.PageData);
        }

        public void RankingTab()
        {
            Manager.ChangeMenu(Manager.CurrentFieldGuidePage, Manager.RankingPage.PageData);
        }
    }
}
