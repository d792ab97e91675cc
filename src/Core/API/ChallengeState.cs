using System;

namespace Core.API
{
    /// <summary>
    /// A weekly challenge as the backend hands it out; the save keeps the latest one.
    /// </summary>
    [Serializable]
    public class ChallengeState
    {
        public int ChallengeIndex;
        public bool Completed;
    }
}
