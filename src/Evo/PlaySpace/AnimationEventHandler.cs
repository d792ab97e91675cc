using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// An object driven by its own Animator, whose clips call back through animation events.
    /// OnComplete is the hook for the end of an animation; a subclass overrides it to go on.
    /// </summary>
    public class AnimationEventHandler : EvoBehavior
    {
        public Animator ObjectAnimator;

        public virtual void OnComplete()
        {
        }
    }
}
