// Stands in for UIWidgets' EasyLayout layout group: records the row alignment.
using UnityEngine;

namespace EasyLayout
{
    public enum HorizontalAligns
    {
        Left,
        Center,
    }

    public class EasyLayout : MonoBehaviour
    {
        public HorizontalAligns RowAlign;
    }
}
