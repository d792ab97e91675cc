/*
 * Holds three index-aligned lists that give each creature index a sketch sprite, a header sprite
 * and a commissioner string. Each getter checks the index against its own list's Count and throws
 * before indexing, so the lists may differ in length, and -1 or an index past a shorter list
 * raises this class's own exception instead of the list's.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores relevant information for the laws of evolution
/// for unlocking the dinosaurs in the Creature Creator
/// </summary>
public class CreatureCreatorManager : ScriptableObject
{
    public List<Sprite> CreatureCreaterImages = new List<Sprite>();
    public List<Sprite> CreatureCreaterHeader = new List<Sprite>();
    public List<string> CreatureCreaterCommissioner = new List<string>();

    public Sprite GetCreatureCreatorImage(int creatureIndex)
    {
        if (creatureIndex < 0 || creatureIndex >= CreatureCreaterImages.Count)
            throw new System.Exception("Invalid index for dominant species");
        return CreatureCreaterImages[creatureIndex];
    }

    public Sprite GetCreatureCreatorHeader(int creatureIndex)
    {
        if (creatureIndex < 0 || creatureIndex >= CreatureCreaterHeader.Count)
            throw new System.Exception("Invalid index for dominant species");
        return CreatureCreaterHeader[creatureIndex];
    }

    public string GetCreatureCreatorCommissioner(int creatureIndex)
    {
        if (creatureIndex < 0 || creatureIndex >= CreatureCreaterCommissioner.Count)
            throw new System.Exception("Invalid index for dominant species");
        return CreatureCreaterCommissioner[creatureIndex];
    }
}
