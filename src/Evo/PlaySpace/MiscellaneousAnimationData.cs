using System.Collections.Generic;

namespace Evo.PlaySpace
{
    /// <summary>
    /// Flags for the phase banner: one per banner played, true when it should be the last-round
    /// variant.
    /// </summary>
    public class MiscellaneousAnimationData
    {
        private readonly Queue<bool> _playLastRoundFX = new Queue<bool>();

        public void EnqueuePlayLastRoundFX(bool playLastRoundFX)
        {
            _playLastRoundFX.Enqueue(playLastRoundFX);
        }

        public int PlayLastRoundFXCount()
        {
            return _playLastRoundFX.Count;
        }

        public bool DequeuePlayLastRoundFX()
        {
            return _playLastRoundFX.Dequeue();
        }
    }
}
