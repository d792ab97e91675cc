// Stands in for DOTween's manager: keeps the playing tweens and advances them each frame of the runner.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad, OutQuad, InOutQuad }

    public enum LogBehaviour { ErrorsOnly }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        static DOTween()
        {
            FrameRunner.TweenTick = Tick;
            FrameRunner.ResetHooks += KillAllForReset;
        }

        /// <summary>Nothing to set up here beyond hooking the frame runner, which the first use does.</summary>
        public static void Init(bool recycleAllByDefault = false, bool useSafeMode = true, LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly) { }

        public static Sequence Sequence() => new Sequence();

        internal static void Add(Tween tween) => _tweens.Add(tween);

        internal static void Remove(Tween tween) => _tweens.Remove(tween);

        internal static void Tick(float deltaTime)
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (_tweens.Contains(tween))
                {
                    tween.Advance(deltaTime);
                }
            }
        }

        internal static void KillAllForReset() => _tweens.Clear();

        /// <summary>Kills the playing tweens of a target, first completing them (with their OnComplete) if asked.</summary>
        internal static int Kill(object target, bool complete)
        {
            Tween[] found = _tweens.FindAll(t => ReferenceEquals(t.Target, target)).ToArray();
            foreach (Tween tween in found)
            {
                if (complete)
                {
                    tween.Goto(tween.Duration);
                    tween.Finish();
                }
                else
                {
                    Remove(tween);
                }
            }
            return found.Length;
        }

        internal static float Evaluate(Ease ease, float k)
        {
            switch (ease)
            {
                case Ease.InQuad: return k * k;
                case Ease.OutQuad: return k * (2f - k);
                case Ease.InOutQuad: return k < 0.5f ? 2f * k * k : 1f - 2f * (1f - k) * (1f - k);
                default: return k;
            }
        }
    }
}
