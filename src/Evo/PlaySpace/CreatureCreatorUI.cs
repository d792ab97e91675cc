/*
 * Builds the end-of-game creature pages and shares screenshots of them. OnGameEndEvent collects
 * unlocked trait combos, marks their creatures unlocked in the database and saves that.
 * ShowUnlockedCreatures then opens the panel: first one sighting page per rank progressed, then
 * one unlock page per combo. Each built page is appended to a history list so the arrow buttons
 * can revisit it without changing the counters. The "shown" counters count pages built, and the
 * "registered" counters run one page ahead of them to decide whether the right arrow appears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using I2.Loc;

namespace Evo.PlaySpace
{
    public class CreatureCreatorUI : MonoBehaviour
    {
        /// <summary>
        /// Localization term key; its translation prefixes the commissioner name in
        /// SetCommissionedText.
        /// </summary>
        const string CREATURE_COMMISIONED = "CreatureCreator_CommisionedBy";

        /// <summary>
        /// Filled only by OnGameEndEvent; unlock pages read it in list order through
        /// _unlockedCreaturesShown.
        /// </summary>
        List<TraitComboContainer> _unlockedTraitCombos = new List<TraitComboContainer>();

        public Image CreatureSketch;
        public Image Header;
        public Image CreatureName;
        public Button ShareButton;
        public TextMeshProUGUI CommissionedText;

        public RectTransform CCRectTransform;

        public Sprite SightedHeaderSprite;
        public Sprite UnlockedHeaderSprite;

        public Image LeftArrow;
        public Image RightArrow;

        /// <summary>
        /// Position in the history lists of the page on screen; -1 until a page has been built.
        /// </summary>
        int _currentShowcaseIndex = -1;

        /// <summary>
        /// Parallel lists: entry i holds page i's creature index and whether it was an unlock page.
        /// Only NewCreatureCreatorSetup grows them, and it grows both together.
        /// </summary>
        List<int> _showcasedCreatureIndexList = new List<int>();
        List<bool> _showcasedCreatureUnlocked = new List<bool>();

        /* Ranking */
        private int _ranking;
        private int _ranksProgressed;
        private bool _introduced;
        /// <summary>
        /// Pages built per kind; sightings stop at _ranksProgressed and unlocks at the combo count.
        /// </summary>
        private int _sightedCreatureShown;
        private int _unlockedCreaturesShown;

        /// <summary>
        /// Pages announced per kind; EnableRelevantButtons reads these to decide whether a page is
        /// still pending.
        /// </summary>
        private int _sightedCreatureRegistered;
        private int _unlockedCreaturesRegistered;

        public void ShowUnlockedCreatures(float speedMultiplier, int ranking, int totalRanksProgressed)
        {
            // Do we want to spawn a panel for the creatures on the Unlocked Creature Screen?
            _ranking = ranking;
            _ranksProgressed = totalRanksProgressed;
            // Sightings are counted before unlocks, which is the same order
            // NewCreatureCreatorSetup builds them in.
            if (HasUnregisteredUnlocks() || HasUnregisteredSightings())
            {
                EvoManager.Instance.PlaySpaceController.UIController.CreatureCreatorUI.gameObject.SetActive(true);
                if (HasUnregisteredSightings())
                    _sightedCreatureRegistered++;
                else
                    _unlockedCreaturesRegistered++;
                // Example with one rank progressed and one combo: sightings registered becomes 1
                // here. The sighting page is built, the right arrow shows for the pending unlock,
                // and then unlocks registered becomes 1.
                ShowNextUnlockedCreature();
            }
            // Else just continue normally
        }

        void ShowNextUnlockedCreature()
        {
            if (!_introduced)
                _introduced = true;
            
            NewCreatureCreatorSetup();
            // Runs before the look-ahead increment below, so the page about to be announced still
            // counts as pending for the right arrow.
            EnableRelevantButtons();

            if (HasUnregisteredUnlocks() || HasUnregisteredSightings())
            {
                if (HasUnregisteredSightings())
                    _sightedCreatureRegistered++;
                else
                    _unlockedCreaturesRegistered++;
            }
        }

        void EnableRelevantButtons()
        {
            // Check if the left arrow needs to be shown
            LeftArrow.gameObject.SetActive(_currentShowcaseIndex > 0);

            // The right arrow shows only when a page already visited lies ahead or one more page
            // is still pending.
            bool showRightArrow = _currentShowcaseIndex < _showcasedCreatureIndexList.Count - 1 && _showcasedCreatureIndexList.Count > 1;
            showRightArrow |= HasUnregisteredUnlocks() || HasUnregisteredSightings();
            RightArrow.gameObject.SetActive(showRightArrow);
        }

        void NewCreatureCreatorSetup()
        {
            bool unlocked = false;
            int creatureIndex = -1;

            // Sightings take priority; unlock pages follow only once every sighting page is built.
            if (HasSightingsLeft())
            {
                // Sightings go downward from the top of the range. With _ranking 10 and
                // _ranksProgressed 3, shown counts 0, 1 and 2 give indexes 11, 10 and 9.
                creatureIndex = _ranking + (_ranksProgressed - _sightedCreatureShown - 1);

                creatureIndex--;

                _sightedCreatureShown++;
                Header.sprite = SightedHeaderSprite;
            }
            else if (HasUnlocksLeft())
            {
                unlocked = true;
                // Maps the next combo to its database creature; only unlock pages get a name
                // header.
                creatureIndex = PlatformManager.Instance.CreatureCreatorDatabase.GetCreatureIndexBasedOnTraitCombo(_unlockedTraitCombos[_unlockedCreaturesShown]);
                CreatureName.sprite = CreatureCreatorRealTimeLoader.GetCreatureCreatorHeader(creatureIndex);
                Header.sprite = UnlockedHeaderSprite;

                _unlockedCreaturesShown++;
            }

            _showcasedCreatureIndexList.Add(creatureIndex);
            _showcasedCreatureUnlocked.Add(unlocked);
            // The new page becomes the last history entry, and the view moves to it.
            _currentShowcaseIndex = _showcasedCreatureIndexList.Count - 1;

            SetCommissionedText(creatureIndex);
            CreatureSketch.sprite = CreatureCreatorRealTimeLoader.GetCreatureCreatorImage(creatureIndex);

            CreatureName.gameObject.SetActive(unlocked);
        }

        /// <summary>
        /// Redraws a page that is already in history from its stored index and kind; the counters
        /// are left unchanged.
        /// </summary>
        void CreatureCreatorSetup(int index)
        {
            int creatureIndex = _showcasedCreatureIndexList[index];
            if (!_showcasedCreatureUnlocked[index])
            {
                Header.sprite = SightedHeaderSprite;
            }
            else
            {
                CreatureName.sprite = CreatureCreatorRealTimeLoader.GetCreatureCreatorHeader(creatureIndex);
                Header.sprite = UnlockedHeaderSprite;
            }

            SetCommissionedText(creatureIndex);
            CreatureSketch.sprite = CreatureCreatorRealTimeLoader.GetCreatureCreatorImage(creatureIndex);

            CreatureName.gameObject.SetActive(_showcasedCreatureUnlocked[index]);
        }

        void SetCommissionedText(int creatureIndex)
        {
            string commissionedText = CreatureCreatorRealTimeLoader.GetCreatureCreatorCommissioner(creatureIndex);

            // An empty commissioner hides the label entirely instead of showing only the
            // translated prefix.
            if (commissionedText == String.Empty)
            {
                CommissionedText.gameObject.SetActive(false);
            }
            else
            {
                CommissionedText.gameObject.SetActive(true);
                CommissionedText.text = LocalizationManager.GetTermTranslation(CREATURE_COMMISIONED) + " " + commissionedText;
            }
        }

        public void OnGameEndEvent()
        {
            // Only the four listed formats go on to collect unlocks; any other format returns with
            // nothing changed.
            GameFormat format = EvoManager.Instance.EvoAPI.GetCurrentGameFormat();

            // Check if we're dealing with a game format that unlocks things
            if (format != GameFormat.SinglePlayer 
                && format != GameFormat.MP 
                && format != GameFormat.Scenario 
                && format != GameFormat.Sequence)
            {
                return;
            }

            // Get all the engineid's that got unlocked
            EvoStatistics stats = EvoManager.Instance.GameController.GetGameStatistics();
            if (stats == null)
            {
                Debug.Log("Game Statistics not found");
                return;
            }

            // Cleared first so a later game does not keep combos, pages or counts from the previous
            // game.
            _unlockedTraitCombos.Clear();
            _showcasedCreatureIndexList.Clear();
            _showcasedCreatureUnlocked.Clear();
            _currentShowcaseIndex = -1;
            _sightedCreatureShown = _unlockedCreaturesShown = 0;
            _sightedCreatureRegistered = _unlockedCreaturesRegistered = 0;
            // Fills the just-cleared list in place.
            stats.GetUnlockableTraitCombinations(_unlockedTraitCombos);

            CreatureCreatorDatabase ccDatabase = PlatformManager.Instance.CreatureCreatorDatabase;
            // Without a database or any combos, nothing is marked or saved.
            if (ccDatabase == null || _unlockedTraitCombos.Count == 0)
            {
                return;
            }


            for (int i = 0; i < _unlockedTraitCombos.Count; i++)
            {
                int creatureIndex = ccDatabase.GetCreatureIndexBasedOnTraitCombo(_unlockedTraitCombos[i]);
                ccDatabase.CreatureCreatorData[creatureIndex].IsUnlocked = true;
            }

            // Saves once, after every combo's creature has been flagged.
            PlatformManager.Instance.UpdateCreatureCreatorUnlockData(ccDatabase);
        }

        /// <summary>
        /// While pages remain to be built, closing advances to the next one; the panel hides only
        /// after the last page.
        /// </summary>
        public void OnClickCloseButton()
        {
            // Ranking
            if (HasUnlocksLeft() || HasSightingsLeft())
            {
                // Registers the next page over the shown counts (sightings first, as
                // ShowUnlockedCreatures does), so the look-ahead stays one page ahead.
                _sightedCreatureRegistered = _sightedCreatureShown + (HasSightingsLeft() ? 1 : 0);
                // Example with 3 ranks progressed and 1 sighting shown: sightings registered
                // becomes 2 and unlocks stay at their shown count. Once all 3 sightings are shown,
                // unlocks registered becomes the shown count plus 1.
                _unlockedCreaturesRegistered = _unlockedCreaturesShown + (HasSightingsLeft() ? 0 : 1);
                ShowNextUnlockedCreature();
                return;
            }

            // Default
            gameObject.SetActive(false);
        }

        public void OnClickLeftArrowButton()
        {
            // Steps back one history entry and redraws it. A later page now exists, so the right
            // arrow turns on.
            CreatureCreatorSetup(--_currentShowcaseIndex);
            RightArrow.gameObject.SetActive(true);

            if (_currentShowcaseIndex == 0)
                LeftArrow.gameObject.SetActive(false);
        }

        public void OnClickRightArrowButton()
        {
            // Already shown stuff
            if (_currentShowcaseIndex < _showcasedCreatureIndexList.Count - 1)
            {
                CreatureCreatorSetup(++_currentShowcaseIndex);
            }
            // If there's more to show
            else if (HasUnlocksLeft() || HasSightingsLeft())
            {
                ShowNextUnlockedCreature();
            }

            LeftArrow.gameObject.SetActive(true);

            // Normal
            if (!HasUnlocksLeft() && !HasSightingsLeft() && _currentShowcaseIndex == _showcasedCreatureIndexList.Count - 1)
            {
                RightArrow.gameObject.SetActive(false);
            }
        }

        #region Ranking
        /// <summary>
        /// "Left" counts pages not yet built, while the unregistered checks below count pages not
        /// yet announced.
        /// </summary>
        bool HasSightingsLeft()
        {
            return _ranksProgressed > 0 && _sightedCreatureShown < _ranksProgressed;
        }
        bool HasUnlocksLeft()
        {
            return _unlockedTraitCombos.Count > 0 && _unlockedCreaturesShown < _unlockedTraitCombos.Count;
        }

        public bool HasUnregisteredSightings()
        {
            return _ranksProgressed > 0 && _sightedCreatureRegistered < _ranksProgressed;
        }
        public bool HasUnregisteredUnlocks()
        {
            return _unlockedTraitCombos.Count > 0 && _unlockedCreaturesRegistered < _unlockedTraitCombos.Count;
        }
        #endregion

        public void OnShareClick()
        {
            StartCoroutine(ShareScreenshot());
        }

        IEnumerator ShareScreenshot()
        {
            // Waiting for the end of the frame lets ReadPixels capture the fully rendered screen.
            yield return new WaitForEndOfFrame();

            string filename = "share-" + DateTime.Now.ToString("MMddyyyy-HHmmss") + ".png";
            string screenshotPath = Path.Combine(Application.temporaryCachePath, filename);

            Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenshot.Apply();
            File.WriteAllBytes(screenshotPath, screenshot.EncodeToPNG());
            // Frees the texture once its PNG bytes are on disk; the file stays for NativeShare to
            // send.
            Destroy(screenshot);

            NativeShare imageShare = new NativeShare();
            imageShare.AddFile(screenshotPath);
            imageShare.Share();
        }
    }
}
