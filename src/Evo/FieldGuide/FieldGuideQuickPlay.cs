using System.Collections.Generic;
using Core.API;
using UnityEngine;
using Zalrevia.FieldGuide;

namespace Evo.FieldGuide
{
    /// <summary>
    /// The quick-play page of the local scroll. Slot i shows the save's AI opponent i; adding,
    /// replacing or removing an AI changes the save.
    /// </summary>
    public class FieldGuideQuickPlay : FieldGuideScrollPage
    {
        public List<FieldGuidePlayerDroppable> Slots;
        /// <summary>
        /// One per AIDifficulty, in its order.
        /// </summary>
        public List<Sprite> SmallPaints;

        private const string AI_NAME = "AI_Name_";
        private const string AI_TYPE = "AI_";

        private void Awake()
        {
            elementGroup = GetComponent<CanvasGroup>();
        }

        private void Start()
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                Slots[i].SPParent = this;
                Slots[i].PlayerIndex = i;
                Slots[i].Interactable = true;
                subAvatars.Add(Slots[i].PlayerAvatar);
            }
            ShowAI();
        }

        public void AddAI(AIDifficulty difficulty, AIPersonality personality)
        {
            PlatformManager.Instance.AddAI(difficulty, personality);
            ShowAI();
        }

        public void ReplaceAI(int index, AIDifficulty difficulty, AIPersonality personality)
        {
            PlatformManager.Instance.ReplaceAI(index, difficulty, personality);
            ShowAI();
        }

        public void RemoveAI(int index)
        {
            PlatformManager.Instance.RemoveAI(index);
            ShowAI();
        }

        /// <summary>
        /// The start button: a new single-player game against the slots' AIs, the camera moving
        /// to the table while the play space loads.
        /// </summary>
        public void OnStartClick()
        {
            PlatformManager.Instance.SelectedSequenceType = EvoSequence.SequenceType.None;
            Parent.Manager.LoadGameScene(FieldGuideManager.GAME_CAMERA_POSITION);
        }

        public string GetNameKey(AIDifficulty difficulty, AIPersonality personality)
        {
            return AI_NAME + personality;
        }

        public string GetTypeKey(AIDifficulty difficulty)
        {
            return AI_TYPE + difficulty;
        }

        public Sprite GetSmallPaint(AIDifficulty difficulty)
        {
            return SmallPaints[(int)difficulty];
        }

        /// <summary>
        /// Slot i shows the save's AI i; the slots after the last AI are emptied.
        /// </summary>
        private void ShowAI()
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                if (i < PlatformManager.Instance.AICount)
                {
                    Slots[i].Human = false;
                    Slots[i].Difficulty = PlatformManager.Instance.GetAIDifficulty(i);
                    Slots[i].Personality = PlatformManager.Instance.GetAIPersonality(i);
                    Slots[i].ActivateDroppable();
                }
                else
                {
                    Slots[i].DeactivateDroppable();
                }
            }
        }
    }
}
