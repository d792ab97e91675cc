/*
 * Plays one of its assigned particle systems, chosen by array index.
 */
using UnityEngine;

public class BadgeExtinctionEvent : MonoBehaviour
{
    public ParticleSystem[] part;

    public void particleBurst(int partSystem)
    {
        part[partSystem].Play();
    }
}
