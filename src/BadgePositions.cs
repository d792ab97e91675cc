/*
 * Data asset holding a badge container's world position, position arrays per badge count and
 * horseshoe layout, left and right new-species positions, and two scale values; it has no logic.
 */
using UnityEngine;
using Core.API;

public class BadgePositions : ScriptableObject
{
    [SerializeField]
    public Vector3 BadgeContainerWorldPos;
    [SerializeField]
    public Vector3[] Count1Positions, Count2Positions, Count3Positions, Count4Positions, Count5Positions;
    [SerializeField]
    public Vector3[] Horseshoe3Positions, Horseshoe4Positions, Horseshoe5Positions;
    [SerializeField]
    public Vector3[] NewSpeciesLeftPositions, NewSpeciesRightPositions;
    [SerializeField]
    public float LargerScale, SmallerScale;
}
