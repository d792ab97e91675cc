using System.Collections.Generic;
using Core.API;
using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// One player's species badges, taken from the BadgePool and laid out by BadgePositions for
    /// one to five species (in a row beyond that), with the buttons that add a new species.
    /// </summary>
    public class BadgeContainer : EvoBehavior
    {
        public BadgePool BadgePool;
        public BadgePositions BadgePositions;
        public GameObject[] NewSpeciesButtons;

        private const float ROW_SPACING = 2.5f;
        private readonly List<PSSpecies> _badges = new List<PSSpecies>();
        private IPlayer _player;
        private bool _isLocalPlayer;

        public void Initialize(IPlayer player, bool isLocalPlayer)
        {
            _player = player;
            _isLocalPlayer = isLocalPlayer;
            SetNewSpeciesButtonsActive(false);
        }

        public bool IsLocalPlayerContainer()
        {
            return _isLocalPlayer;
        }

        public void SetNewSpeciesButtonsActive(bool active)
        {
            foreach (GameObject button in NewSpeciesButtons)
            {
                button.SetActive(active);
            }
        }

        /// <summary>
        /// The new-species button: the card picked in the hand is discarded for a new species.
        /// </summary>
        public void OnNewSpeciesClick()
        {
            CardContainer hand = EvoManager.Instance.PlaySpaceController.GetLocalPlayerCardContainer();
            if (hand.SelectedCard != null && EvoManager.Instance.EvoAPI.AddSpecies(_player, hand.SelectedCard))
            {
                hand.SelectedCard = null;
                hand.Refresh();
                Refresh();
            }
        }

        /// <summary>
        /// Returns the badges of species gone extinct, adds badges for new species and shows them
        /// all in the player's order.
        /// </summary>
        public void Refresh()
        {
            for (int i = _badges.Count - 1; i >= 0; i--)
            {
                if (!_player.Species.Contains(_badges[i].Species))
                {
                    BadgePool.AddSpeciesToPool(_badges[i]);
                    _badges.RemoveAt(i);
                }
            }
            foreach (ISpecies species in _player.Species)
            {
                if (!_badges.Exists(badge => badge.Species == species))
                {
                    PSSpecies badge = BadgePool.GetSpeciesFromPool();
                    badge.transform.SetParent(transform, false);
                    badge.gameObject.SetActive(true);
                    badge.Initialize(species, this);
                    _badges.Add(badge);
                }
            }
            _badges.Sort((a, b) => _player.Species.IndexOf(a.Species) - _player.Species.IndexOf(b.Species));
            Vector3[] positions = GetPositions(_badges.Count);
            for (int i = 0; i < _badges.Count; i++)
            {
                _badges[i].transform.localPosition = positions != null ? positions[i] : new Vector3((i - (_badges.Count - 1) / 2f) * ROW_SPACING, 0f, 0f);
                _badges[i].SpeciesView.Refresh(_badges[i].Species);
            }
        }

        private Vector3[] GetPositions(int count)
        {
            switch (count)
            {
                case 1: return BadgePositions.Count1Positions;
                case 2: return BadgePositions.Count2Positions;
                case 3: return BadgePositions.Count3Positions;
                case 4: return BadgePositions.Count4Positions;
                case 5: return BadgePositions.Count5Positions;
                default: return null;
            }
        }
    }
}
