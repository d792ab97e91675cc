/*
 * Builds a paged grid of species-avatar buttons and handles picking one. Start copies the current
 * selection from PlatformManager, lists the unlocked species, clones TemplateButton once per
 * variant of each shown species, lays the clones out in pages of GRID_WIDTH by GRID_HEIGHT placed
 * side by side, and scrolls ButtonContainer to the page holding the selection. The arrow buttons
 * tween the container one page width, wrapping at both ends. SelectAvatar accepts only unlocked
 * species, saves the choice through PlatformManager and the manager, closes the picker and moves
 * the selected background.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Evo.FieldGuide
{
    public class FieldGuideSpeciesAvatar : MonoBehaviour
    {
        public FieldGuideManager Manager;
        public SpeciesAvatarManager SpeciesAvatars;
        public FieldGuideAvatarSelectButton TemplateButton;
        public RectTransform ButtonContainer;

        public Button LeftButton;
        public Button RightButton;
        public Sprite DefaultBackground;
        public Sprite SelectedBackground;

        /// <summary>
        /// Highest species index that gets buttons; the build loop in Start stops there.
        /// </summary>
        private int _currentPage;
        private int _maxShownAvatar;
        private int _selectedAvatar;
        private int _selectedColor;

        private Color BG_COLOR = new Color(0.764f, 0.686f, 0.537f);

        private const float TWEEN_TIME = 0.5f;

        private const int BUTTON_WIDTH = 170;
        private const int BUTTON_HEIGHT = 170;

        private const int GRID_WIDTH = 4;
        private const int GRID_HEIGHT = 3;

        /// <summary>
        /// Species below this index always get buttons, locked or not; species at or above it get
        /// buttons only when unlocked.
        /// </summary>
        private const int RANK_AVATARS = 24;

        private List<FieldGuideAvatarSelectButton> _currentAvatars = new List<FieldGuideAvatarSelectButton>();
        private List<int> _unlockedAvatars = new List<int>();

        private void Start()
        {
            _selectedAvatar = PlatformManager.Instance.SelectedAvatar;
            _selectedColor = PlatformManager.Instance.SelectedAvatarColor;

            // Example: with 30 species, RANK_AVATARS 24 and species 27 the only unlocked one past
            // the rank ones, _maxShownAvatar ends at 27.
            for (int avatar = 0; avatar < SpeciesAvatars.AvatarCount; avatar++)
            {
                if (PlatformManager.Instance.IsAvatarUnlocked(avatar) == true)
                {
                    _unlockedAvatars.Add(avatar);
                }
                if (avatar < RANK_AVATARS || _unlockedAvatars.Contains(avatar) == true)
                {
                    _maxShownAvatar = avatar;
                }
            }

            // The starting page comes from the selected button's place among the shown buttons: the
            // species shown before it (the first RANK_AVATARS, then the unlocked ones) times the
            // variants, plus its colour. For example, species 3 with 4 variants and colour 2 gives
            // (12 + 2) / 12 = page 1.
            _currentPage = ((Mathf.Min(_selectedAvatar, RANK_AVATARS) + _unlockedAvatars.FindAll(a => a >= RANK_AVATARS && a < _selectedAvatar).Count) * SpeciesAvatars.NumVariants + _selectedColor) / (GRID_WIDTH * GRID_HEIGHT);

            Vector2 startPos = (TemplateButton.transform as RectTransform).anchoredPosition;
            int buttonCount = 0;
            for (int avatar = 0; avatar <= _maxShownAvatar; avatar++)
            {
                if (avatar < RANK_AVATARS || _unlockedAvatars.Contains(avatar) == true)
                {
                    for (int color = 0; color < SpeciesAvatars.NumVariants; color++)
                    {
                        FieldGuideAvatarSelectButton newButton = Instantiate(TemplateButton.gameObject).GetComponent<FieldGuideAvatarSelectButton>();
                        _currentAvatars.Add(newButton);

                        newButton.transform.parent = TemplateButton.transform.parent;

                        newButton.SpeciesParent = this;
                        newButton.AvatarIndex = avatar;
                        newButton.AvatarColorIndex = color;

                        // Locked species get a disabled avatar button and an enabled locked
                        // button; raycastTarget follows interactable, so only the enabled one
                        // takes clicks.
                        newButton.AvatarButton.interactable = _unlockedAvatars.Contains(avatar);
                        newButton.AvatarButton.image.raycastTarget = newButton.AvatarButton.interactable;
                        newButton.LockedButton.interactable = !newButton.AvatarButton.interactable;
                        newButton.LockedButton.image.raycastTarget = newButton.LockedButton.interactable;

                        newButton.AvatarImage.sprite = SpeciesAvatars.GetAvatarSprite(avatar, newButton.AvatarButton.interactable ? AvatarType.Visible : AvatarType.Locked, color);
                        // The line after this one sets the button's place: column buttonCount % 4
                        // and row (buttonCount / 4) % 3 inside a page, and each page of 12 is
                        // shifted right by 4 button widths; button 13 is page 1, column 1, row 0,
                        // at startPos.x + 170 + 680.
                        newButton.Background.sprite = avatar == _selectedAvatar && color == _selectedColor ? SelectedBackground : DefaultBackground;

                        (newButton.transform as RectTransform).anchoredPosition3D = new Vector3(startPos.x + BUTTON_WIDTH * (buttonCount % GRID_WIDTH) + GRID_WIDTH * BUTTON_WIDTH * (buttonCount / (GRID_HEIGHT * GRID_WIDTH)), startPos.y - BUTTON_HEIGHT * ((buttonCount / GRID_WIDTH) % GRID_HEIGHT), 0.0f);
                        // Setting transform.parent keeps the world scale, so the local scale is
                        // reset to one.
                        newButton.transform.localScale = Vector3.one;

                        buttonCount++;
                    }
                }
            }

            // The template stays only as a source for clones.
            TemplateButton.gameObject.SetActive(false);

            // The arrows show only when there is more than one page, that is more than 12 buttons.
            LeftButton.gameObject.SetActive(buttonCount > GRID_WIDTH * GRID_HEIGHT);
            RightButton.gameObject.SetActive(buttonCount > GRID_WIDTH * GRID_HEIGHT);

            // Pages lie GRID_WIDTH * BUTTON_WIDTH = 680 units apart, so page n sits at x = -680n.
            ButtonContainer.anchoredPosition = new Vector2(-(GRID_WIDTH * BUTTON_WIDTH) * _currentPage, ButtonContainer.anchoredPosition.y);
        }

        public void SelectAvatar(int selectedAvatar, int selectedColor)
        {
            // Clicks on locked species are ignored; the background is reapplied to every button so
            // only the chosen species and colour show SelectedBackground.
            if (_unlockedAvatars.Contains(selectedAvatar) == true)
            {
                _selectedAvatar = selectedAvatar;
                _selectedColor = selectedColor;
                PlatformManager.Instance.UpdateSpeciesAvatar(_selectedAvatar, _selectedColor);
                Manager.SetSpeciesAvatar(_selectedAvatar, _selectedColor);
                Manager.SetSpeciesAvatarEnabled(false);

                for (int idx = 0; idx < _currentAvatars.Count; idx++)
                {
                    _currentAvatars[idx].Background.sprite = _currentAvatars[idx].AvatarIndex == _selectedAvatar && _currentAvatars[idx].AvatarColorIndex == _selectedColor ? SelectedBackground : DefaultBackground;
                }
            }
        }

        /// <summary>
        /// Going left from page 0 wraps to the last page. The page size is GRID_WIDTH * GRID_HEIGHT. The
        /// last page is worked out from the button count.
        /// </summary>
        public void OnLeftClick()
        {
            if ((_currentPage - 1) * (GRID_WIDTH * GRID_HEIGHT) >= 0)
            {
                _currentPage--;
            }
            else
            {
                // Example: 30 buttons give a last page of (30 - 1) / 12 = 2.
                _currentPage = (_currentAvatars.Count - 1) / (GRID_WIDTH * GRID_HEIGHT);
            }

            ButtonContainer.DOAnchorPosX(-(GRID_WIDTH * BUTTON_WIDTH) * _currentPage, TWEEN_TIME);
        }

        public void OnRightClick()
        {
            // Moves forward while the next page's first index is below the button count, and wraps
            // to 0 past the end.
            if ((_currentPage + 1) * (GRID_WIDTH * GRID_HEIGHT) < _currentAvatars.Count)
            {
                _currentPage++;
            }
            else
            {
                // Example: with 30 buttons on page 2, 3 * 12 = 36 is not below 30, so the page
                // wraps to 0.
                _currentPage = 0;
            }

            ButtonContainer.DOAnchorPosX(-(GRID_WIDTH * BUTTON_WIDTH) * _currentPage, TWEEN_TIME);
        }

        public void OnCancel()
        {
            // Closes the picker without changing the selection.
            Manager.SetSpeciesAvatarEnabled(false);
        }
    }
}
