using UnityEngine;

namespace EvoChat
{
    /// <summary>
    /// A pooled friend entry that EvoChatSelectLineView shows.
    /// </summary>
    public interface IEvoChatSelectLineComponent
    {
        IEvoChatSelectLineComponent IInstance(Transform parent);
        void SetData(EvoChatSelectLine item);
        void Free(Transform parent);
    }
}
