using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// Base of the play space's scene objects.
    /// </summary>
    public class EvoBehavior : MonoBehaviour
    {
    }
}
