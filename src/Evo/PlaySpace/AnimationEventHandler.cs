using System;
using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// An object driven by its own Animator, whose clips call back through animation events; the
    /// last event calls OnComplete, which runs and clears what was queued with OnCompleted.
    /// </summary>
    public class AnimationEventHandler : EvoBehavior
    {
        public Animator ObjectAnimator;

        private Action _onCompleted;

        public void OnCompleted(Action action)
        {
            _onCompleted += action;
        }

        public void OnComplete()
        {
            Action action = _onCompleted;
            _onCompleted = null;
            action?.Invoke();
        }
    }
}
