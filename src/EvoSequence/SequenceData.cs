using System;
using System.Collections.Generic;

namespace EvoSequence
{
    /// <summary>
    /// A sequence as its data file (Resources/ScriptedSequence/Sequence{index}.json) gives it. A
    /// sequence that is not Scripted is a scenario: a game against the AIs listed (as AIDifficulty
    /// numbers), introduced by IntroText if it has one.
    /// </summary>
    [Serializable]
    public class SequenceData
    {
        public bool Scripted;
        public string IntroText;
        public string IntroCard;
        public string CompletionText;
        public bool ShowDinoMeeple;
        public int Seed;
        public int[] AIs = new int[] { 0 };
        public List<SequenceStep> Steps = new List<SequenceStep>();
    }
}
