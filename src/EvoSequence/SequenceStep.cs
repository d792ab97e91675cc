using System;
using UnityEngine;

namespace EvoSequence
{
    /// <summary>
    /// One step of a scripted sequence, as the sequence's data file gives it. A step with a
    /// Condition (a phase name) is completed by playing on to that phase, and failed if the local
    /// player then has fewer than RequiredTraits traits out; a step without one is left with the
    /// next button. A tap gate shades the table and holds the computer players until tapped.
    /// </summary>
    [Serializable]
    public class SequenceStep
    {
        public string Text;
        public string ShownExpression;
        public string FailExpression;
        public string Condition;
        public int RequiredTraits;
        public bool TapGate;
        public bool EnableConfirmButton;
        public bool EnableUndoButton;
        public string TooltipText;
        public Vector2 TooltipBoxAnchoredPosition;
        public Vector2 TooltipArrowAnchoredPosition;
        public float TooltipArrowRotation;
        /// <summary>
        /// The trigger of the card drawing, if the step shows the card.
        /// </summary>
        public string CardTrigger;
        /// <summary>
        /// Arrow, Circle or CrossOut: the telestrator drawing the step makes, if any.
        /// </summary>
        public string Drawing;
        public Vector2 DrawingAnchorMin;
        public Vector2 DrawingAnchorMax;
        public Vector3 DrawingPosition;
        public Vector2 DrawingSize;
        public float DrawingRotation;
    }
}
