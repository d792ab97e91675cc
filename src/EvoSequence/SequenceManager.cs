using System.Collections.Generic;
using Core.API;
using Evo;
using Evo.PlaySpace;
using UnityEngine;

namespace EvoSequence
{
    /// <summary>
    /// Runs a sequence (a tutorial or scenario game) from its data file: types out the introduction
    /// and then each step's text, moves the steps on as the player taps next or plays on to a
    /// step's condition, and leads on at the end to the map or to the next sequence.
    /// </summary>
    public class SequenceManager : MonoBehaviour
    {
        public float CharactersPerSecond = 40f;

        private const string SEQUENCE_PATH = "ScriptedSequence/Sequence";
        private const string DRAWING_ARROW = "Arrow";
        private const string DRAWING_CIRCLE = "Circle";
        private const string DRAWING_CROSS_OUT = "CrossOut";
        /// <summary>
        /// The pause between closing the introduction and typing the first step, while the
        /// introduction goes away.
        /// </summary>
        private const float INTRO_CLOSE_TIME = 0.25f;

        private SequenceData _data;
        private int _stepIndex;
        private float _typed;
        private float _typingStart;
        private bool _isIntroVisible;
        private bool _hasFailed;
        private bool _isGatePassed;

        public int SequenceIndex { get; private set; }
        public int StepIndex => _stepIndex;
        public bool HasFinished { get; private set; }
        public bool IsScripted => _data.Scripted;
        public bool ShowDinoMeeple => _data.ShowDinoMeeple;
        public int Seed => _data.Seed;
        public int[] AIs => _data.AIs;
        public string CompletionText => _data.CompletionText;
        public bool HasIntroduction => !string.IsNullOrEmpty(_data.IntroText);
        public bool IsIntroVisible => _isIntroVisible;
        public bool IntroductionHasCard => !string.IsNullOrEmpty(_data.IntroCard);
        public string IntroductionCard => _data.IntroCard;
        public SequenceStep CurrentStep => _stepIndex < _data.Steps.Count ? _data.Steps[_stepIndex] : null;
        public bool DoesStepHaveCondition => HasCondition(_stepIndex);
        public bool DidLastStepHaveCondition => HasCondition(_stepIndex - 1);
        public bool DoesNextStepHaveCondition => HasCondition(_stepIndex + 1);
        public bool DoesUserHaveATapGate => IsScripted && !HasFinished && !_isGatePassed && CurrentStep != null && CurrentStep.TapGate;
        public bool DoesUserHaveControl => !DoesUserHaveATapGate;
        public bool HasTooltip => CurrentStep != null && !string.IsNullOrEmpty(CurrentStep.TooltipText);

        /// <summary>
        /// The whole text being typed: the introduction while it shows, else the step's.
        /// </summary>
        public string CompleteText
        {
            get { return _isIntroVisible ? _data.IntroText : (CurrentStep != null ? CurrentStep.Text : ""); }
        }

        public string CurrentText => CompleteText.Substring(0, (int)_typed);
        public bool IsTyping => Time.time >= _typingStart && _typed < CompleteText.Length;

        /// <summary>
        /// Loads the sequence; one without a data file is a scenario against one beginner AI. A
        /// resumed sequence starts at its saved step, without the introduction.
        /// </summary>
        public void Initialize(int sequenceIndex, int resumeStep = -1)
        {
            SequenceIndex = sequenceIndex;
            TextAsset file = Resources.Load<TextAsset>(SEQUENCE_PATH + sequenceIndex);
            _data = file != null ? JsonUtility.FromJson<SequenceData>(file.text) : new SequenceData();
            _isIntroVisible = HasIntroduction && resumeStep < 0;
            _stepIndex = Mathf.Max(resumeStep, 0);
            _typed = 0f;
        }

        public void CloseIntroduction()
        {
            _isIntroVisible = false;
            _typed = 0f;
            _typingStart = Time.time + INTRO_CLOSE_TIME;
            if (IsScripted && CurrentStep != null)
            {
                ShowStepDrawings();
            }
        }

        /// <summary>
        /// The next button or a tap on the shade: finishes the typing, else moves to the next step;
        /// after a failure it starts the sequence again.
        /// </summary>
        public void NextStep()
        {
            if (_hasFailed)
            {
                PlatformManager.Instance.ReloadPlaySpace();
            }
            else if (IsTyping)
            {
                _typed = CompleteText.Length;
                OnTypingFinished();
            }
            else if (DoesStepHaveCondition || _stepIndex + 1 >= _data.Steps.Count)
            {
                _isGatePassed = true;
                UI.SequenceNextButtonClickedOnCenteredGuide();
            }
            else
            {
                Advance();
            }
        }

        /// <summary>
        /// Called on each new phase: completes, or fails, a step that waits for it.
        /// </summary>
        public void OnPhaseChanged(Phase phase)
        {
            if (!IsScripted || HasFinished || _hasFailed || _isIntroVisible || CurrentStep == null || CurrentStep.Condition != phase.ToString())
            {
                return;
            }
            if (EvoManager.Instance.EvoAPI.GetLocalPlayer().GetTraitCount() < CurrentStep.RequiredTraits)
            {
                _hasFailed = true;
                UI.ShowSequenceFailure();
                UI.ShowSequenceNextButton();
            }
            else if (_stepIndex + 1 < _data.Steps.Count)
            {
                Advance();
            }
        }

        /// <summary>
        /// After the final tally of a scripted sequence: the sequence counts as done.
        /// </summary>
        public void OnEndGame()
        {
            Complete();
            UI.ShowSequenceCompletion();
        }

        /// <summary>
        /// The end-of-game choice: 0 goes back to the campaign map, 1 goes on to the next sequence.
        /// </summary>
        public void SelectOption(int option)
        {
            Complete();
            PlatformManager platform = PlatformManager.Instance;
            if (option == 0)
            {
                platform.SelectedSequenceType = SequenceType.None;
                platform.LoadCampaignMap();
            }
            else
            {
                platform.SelectedSequenceIndex = SequenceIndex + 1;
                platform.SelectedSequencePart = 0;
                platform.ReloadPlaySpace();
            }
        }

        public void SendSequenceQuitEvent()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("sequence", SequenceIndex);
            data.Add("step", _stepIndex);
            EvoAnalytics.LogCustomEvent("sequenceQuit", data);
        }

        private void Update()
        {
            if (_data == null || !IsTyping)
            {
                return;
            }
            _typed = Mathf.Min(_typed + CharactersPerSecond * PlatformManager.Instance.AnimationSpeed * Time.deltaTime, CompleteText.Length);
            if (!IsTyping)
            {
                OnTypingFinished();
            }
        }

        private void OnTypingFinished()
        {
            if (!_isIntroVisible && IsScripted && !DoesStepHaveCondition && _stepIndex + 1 < _data.Steps.Count)
            {
                UI.ShowSequenceNextButton();
            }
        }

        private void Advance()
        {
            _stepIndex++;
            _typed = 0f;
            _isGatePassed = false;
            UI.ResetTooltip();
            ShowStepDrawings();
            UI.ShowNextSequenceStep(CurrentStep, false);
        }

        private void ShowStepDrawings()
        {
            SequenceStep step = CurrentStep;
            UI.ResetCard();
            UI.ResetTelestratorArrow();
            UI.ResetTelestratorCircle();
            UI.ResetTelestratorCrossOut();
            if (!string.IsNullOrEmpty(step.CardTrigger))
            {
                UI.AnimateCard(step.CardTrigger);
            }
            if (step.Drawing == DRAWING_ARROW)
            {
                UI.AnimateTelestratorArrow(step.DrawingAnchorMin, step.DrawingAnchorMax, step.DrawingPosition, step.DrawingSize, step.DrawingRotation);
            }
            else if (step.Drawing == DRAWING_CIRCLE)
            {
                UI.AnimateTelestratorCircle(step.DrawingAnchorMin, step.DrawingAnchorMax, step.DrawingPosition, step.DrawingSize);
            }
            else if (step.Drawing == DRAWING_CROSS_OUT)
            {
                UI.AnimateTelestratorCrossOut(step.DrawingAnchorMin, step.DrawingAnchorMax, step.DrawingPosition, step.DrawingSize);
            }
        }

        /// <summary>
        /// Marks the sequence done and moves the campaign past it.
        /// </summary>
        private void Complete()
        {
            HasFinished = true;
            if (PlatformManager.Instance.SelectedCampaignProgress <= SequenceIndex)
            {
                PlatformManager.Instance.SelectedCampaignProgress = SequenceIndex + 1;
            }
        }

        private bool HasCondition(int stepIndex)
        {
            return stepIndex >= 0 && stepIndex < _data.Steps.Count && !string.IsNullOrEmpty(_data.Steps[stepIndex].Condition);
        }

        private PlaySpaceUI UI
        {
            get { return EvoManager.Instance.PlaySpaceController.UIController; }
        }
    }
}
