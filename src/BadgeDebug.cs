/*
 * Holds an inspector reference to one PSSpecies badge and has no behaviour of its own.
 */
using UnityEngine;
using Evo.PlaySpace;

public class BadgeDebug : MonoBehaviour
{
    public PSSpecies badgeUI;
}
