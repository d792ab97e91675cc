using UnityEngine;

namespace EvoChat
{
    /// <summary>
    /// A pooled message view that EvoChatLineView shows, whichever direction it draws.
    /// </summary>
    public interface IEvoChatLineComponent
    {
        IEvoChatLineComponent IInstance(Transform parent);
        void SetData(EvoChatLine item);
        void Free(Transform parent);
    }
}
