// Stands in for DOTween's Tween, Tweener and Sequence: values moved over game time, and timelines of them.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object Target;
        internal float Duration;
        internal Ease Ease = Ease.OutQuad;
        internal TweenCallback OnCompleteCallback;
        private float _elapsed;

        protected Tween()
        {
            DOTween.Add(this);
        }

        /// <summary>Renders the tween at a time from its start (0 to Duration).</summary>
        internal abstract void Goto(float time);

        internal void Advance(float deltaTime)
        {
            if (Target is UnityEngine.Object o && o == null)
            {
                DOTween.Remove(this);
                return;
            }
            _elapsed += deltaTime;
            Goto(Math.Min(_elapsed, Duration));
            if (_elapsed >= Duration)
            {
                Finish();
            }
        }

        internal void Finish()
        {
            DOTween.Remove(this);
            OnCompleteCallback?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<Action<float>> _begin;
        private Action<float> _set;

        /// <param name="begin">Reads the start value when the tween first renders, and gives the setter for an eased 0..1 progress.</param>
        internal Tweener(object target, float duration, Func<Action<float>> begin)
        {
            Target = target;
            Duration = duration;
            _begin = begin;
        }

        internal override void Goto(float time)
        {
            if (Target is UnityEngine.Object o && o == null)
            {
                return;
            }
            _set ??= _begin();
            _set(DOTween.Evaluate(Ease, Duration > 0f ? time / Duration : 1f));
        }
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Done;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastTweenAt;

        internal Sequence()
        {
            Ease = Ease.Linear;
        }

        public Sequence Append(Tween t) => Insert(Duration, t);

        public Sequence Join(Tween t) => Insert(_lastTweenAt, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            _lastTweenAt = atPosition;
            return Add(new Item { At = atPosition, Tween = t }, atPosition + t.Duration);
        }

        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(Duration, callback);

        public Sequence InsertCallback(float atPosition, TweenCallback callback) => Add(new Item { At = atPosition, Callback = callback }, atPosition);

        public Sequence AppendInterval(float interval)
        {
            Duration += interval;
            return this;
        }

        private Sequence Add(Item item, float end)
        {
            int index = _items.FindLastIndex(i => i.At <= item.At) + 1;
            _items.Insert(index, item);
            Duration = Math.Max(Duration, end);
            return this;
        }

        /// <summary>
        /// This stub ignores the sequence's own Ease, and it only moves forward: an item marked
        /// Done is never rendered again, so going back to an earlier time leaves finished items
        /// where they ended. DOTween eases the whole timeline of a sequence and can render it at
        /// any position.
        /// </summary>
        internal override void Goto(float time)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                Item item = _items[i];
                if (item.Done || time < item.At)
                {
                    continue;
                }
                if (item.Tween == null)
                {
                    item.Done = true;
                    item.Callback?.Invoke();
                    continue;
                }
                float local = Math.Min(time - item.At, item.Tween.Duration);
                item.Tween.Goto(local);
                if (local >= item.Tween.Duration)
                {
                    item.Done = true;
                    item.Tween.Finish();
                }
            }
        }
    }
}
