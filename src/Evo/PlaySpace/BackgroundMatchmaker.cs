using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// While a single-player game is played, the online match search goes on in the background;
    /// when a match starts, the player may join it or stay.
    /// </summary>
    public class BackgroundMatchmaker : EvoBehavior
    {
        public GameObject SearchingPanel;
        public GameObject FoundPanel;

        private bool _isSearching;

        public void SetInitialSearchingState()
        {
            _isSearching = true;
            SearchingPanel.SetActive(true);
            FoundPanel.SetActive(false);
        }

        public void OnJoinClick()
        {
            FoundPanel.SetActive(false);
            PlatformManager.Instance.LoadPlaySpace();
        }

        public void OnStayClick()
        {
            FoundPanel.SetActive(false);
            PlatformManager.Instance.LeaveMatch();
        }

        private void Update()
        {
            if (_isSearching && PlatformManager.Instance.HasMatchStarted)
            {
                _isSearching = false;
                SearchingPanel.SetActive(false);
                FoundPanel.SetActive(true);
            }
        }
    }
}
