using UnityEngine;

namespace EvoNews
{
    /// <summary>
    /// A pooled news view that EvoNewsLineView shows for one line type.
    /// </summary>
    public interface IEvoNewsLineComponent
    {
        IEvoNewsLineComponent IInstance(Transform parent);
        void SetData(EvoNewsLine item);
        void Free(Transform parent);
    }
}
