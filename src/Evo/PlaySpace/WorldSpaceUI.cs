/*
 * Draws the play space's world-space UI: nameplates, watering hole food, the end-turn, undo and
 * cancel buttons, and the sequence drawings. InitializeUI must run first, since it stores the play
 * space that SetEndTurnButtonEnabled and both click handlers read; calling those before it would
 * fail on a null. Sequence drawings follow one pattern: InitializeSequence shows their container
 * with every drawing hidden, each Animate or Show method activates and places one drawing, and
 * each Reset method hides one again.
 */
using System.Collections.Generic;
using Core.API;
using I2.Loc;
using TMPro;
using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// The play space's world-space UI: the players' nameplates, the watering hole, the end-turn,
    /// undo and cancel buttons, and the drawings a scripted sequence makes (card, telestrator
    /// arrow, circle and cross-out, tooltip, completion).
    /// </summary>
    public class WorldSpaceUI : EvoBehavior
    {
        /// <summary>
        /// One text per seat; when there are more texts than players the extra ones are hidden, and
        /// players beyond the last text get no nameplate.
        /// </summary>
        public TextMeshPro[] PlayerNameTexts;
        public TextMeshPro WateringHoleText;
        public GameObject EndTurnButton;
        public GameObject UndoButton;
        public CancelButton CancelButton;
        public PlayerProgression PlayerProgression;
        public PlayerAvatarManager PlayerAvatarManager;
        public Transform ScoreIcon;
        /// <summary>
        /// Public but kept out of the inspector; nothing in this class sets or reads it.
        /// </summary>
        [HideInInspector]
        public bool IsShowingEndGameMenu;

        // Scripted sequence drawings.
        public GameObject SequenceDrawings;
        public Animator SequenceCard;
        public RectTransform TelestratorArrow;
        public RectTransform TelestratorCircle;
        public RectTransform TelestratorCrossOut;
        public RectTransform TooltipBox;
        public RectTransform TooltipArrow;
        public Localize TooltipText;
        public GameObject SequenceCompletion;

        /// <summary>
        /// Set by InitializeUI and used by SetEndTurnButtonEnabled, OnEndTurnClick and
        /// OnCancelClick.
        /// </summary>
        private PlaySpaceController _playSpace;

        public void InitializeUI(List<PlayerState> players, PlaySpaceController playSpace)
        {
            // This has to come before the SetEndTurnButtonEnabled call below, which reads it.
            _playSpace = playSpace;
            for (int i = 0; i < PlayerNameTexts.Length; i++)
            {
                // With 3 players and 4 texts, texts 0 to 2 show the names and text 3 is hidden.
                PlayerNameTexts[i].gameObject.SetActive(i < players.Count);
                if (i < players.Count)
                {
                    PlayerNameTexts[i].text = players[i].Name;
                }
            }
            // All three buttons start hidden, so the settings button starts at full size in the
            // end-turn button's place.
            SetEndTurnButtonEnabled(false);
            SetUndoButtonEnabled(false);
            SetCancelButtonEnabled(false);
            ScoreIcon.gameObject.SetActive(false);
            SequenceDrawings.SetActive(false);
        }

        public void SetWateringHoleFood(int food)
        {
            WateringHoleText.text = food.ToString();
        }

        /// <summary>
        /// A scale of (0, 0, 1) hides the settings button by flattening it while it stays active.
        /// </summary>
        public void SetEndTurnButtonEnabled(bool enabled)
        {
            EndTurnButton.SetActive(enabled);
            // The pause menu button shows in the end-turn button's place while that is hidden.
            _playSpace.UIController.PlaySpaceSettingsButton.transform.localScale = enabled ? new Vector3(0f, 0f, 1f) : Vector3.one;
        }

        public void SetUndoButtonEnabled(bool enabled)
        {
            UndoButton.SetActive(enabled);
        }

        public void SetCancelButtonEnabled(bool enabled)
        {
            CancelButton.gameObject.SetActive(enabled);
        }

        public void OnEndTurnClick()
        {
            _playSpace.UIController.OnConfirmPlayerAction();
        }

        public void OnCancelClick()
        {
            _playSpace.UIController.DisableIntelligenceDiscard(true, false);
        }

        /// <summary>
        /// The container is shown and every drawing inside it is hidden, so a step shows only what
        /// it then animates.
        /// </summary>
        public void InitializeSequence()
        {
            SequenceDrawings.SetActive(true);
            ResetCard();
            ResetTelestratorArrow();
            ResetTelestratorCircle();
            ResetTelestratorCrossOut();
            ResetTooltip();
            SequenceCompletion.SetActive(false);
        }

        public void AnimateCard(string trigger)
        {
            // The card object is activated before the trigger is set.
            SequenceCard.gameObject.SetActive(true);
            SequenceCard.SetTrigger(trigger);
        }

        public void AnimateTelestratorArrow(Vector2 anchorMin, Vector2 anchorMax, Vector3 position, Vector2 size, float rotation)
        {
            // The rotation is in degrees about z, so 90 turns the arrow a quarter turn.
            Place(TelestratorArrow, anchorMin, anchorMax, position, size);
            TelestratorArrow.localRotation = Quaternion.Euler(0f, 0f, rotation);
        }

        public void AnimateTelestratorCircle(Vector2 anchorMin, Vector2 anchorMax, Vector3 position, Vector2 size)
        {
            Place(TelestratorCircle, anchorMin, anchorMax, position, size);
        }

        public void AnimateTelestratorCrossOut(Vector2 anchorMin, Vector2 anchorMax, Vector3 position, Vector2 size)
        {
            Place(TelestratorCrossOut, anchorMin, anchorMax, position, size);
        }

        /// <summary>
        /// The box and the arrow are placed separately. Only the box is activated here, and the
        /// term is looked up through Localize.
        /// </summary>
        public void ShowTooltip(string term, Vector2 boxPosition, Vector2 arrowPosition, float arrowRotation)
        {
            TooltipBox.gameObject.SetActive(true);
            TooltipBox.anchoredPosition = boxPosition;
            TooltipArrow.anchoredPosition = arrowPosition;
            TooltipArrow.localRotation = Quaternion.Euler(0f, 0f, arrowRotation);
            TooltipText.SetTerm(term);
        }

        /// <summary>
        /// Each Reset only deactivates its drawing; its anchors, position and size stay until the
        /// next Place.
        /// </summary>
        public void ResetCard()
        {
            SequenceCard.gameObject.SetActive(false);
        }

        public void ResetTelestratorArrow()
        {
            TelestratorArrow.gameObject.SetActive(false);
        }

        public void ResetTelestratorCircle()
        {
            TelestratorCircle.gameObject.SetActive(false);
        }

        public void ResetTelestratorCrossOut()
        {
            TelestratorCrossOut.gameObject.SetActive(false);
        }

        public void ResetTooltip()
        {
            TooltipBox.gameObject.SetActive(false);
        }

        public void ShowSequenceCompletion()
        {
            SequenceCompletion.SetActive(true);
        }

        /// <summary>
        /// Anchors are set before the position and size because both are measured against them.
        /// With anchorMin (0,0), anchorMax (1,1) and size (-20,-20), the drawing stretches over its
        /// parent with a margin of 10 on each side.
        /// </summary>
        private void Place(RectTransform drawing, Vector2 anchorMin, Vector2 anchorMax, Vector3 position, Vector2 size)
        {
            drawing.gameObject.SetActive(true);
            drawing.anchorMin = anchorMin;
            drawing.anchorMax = anchorMax;
            // This sets z as well as the 2D position.
            drawing.anchoredPosition3D = position;
            drawing.sizeDelta = size;
        }
    }
}
