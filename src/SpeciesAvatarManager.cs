/*
 * Asset holding species avatar sprites: carnivore and omnivore lists, each with a base list and
 * three variant lists, plus outline sprites. GetAvatarSprite picks a list by avatar type and
 * variant and indexes it by avatarIndex. OnEnable replaces null lists with empty ones, so a lookup
 * on an unfilled list raises an index error rather than a null reference. NumVariants is fixed at
 * 4, covering the base list and three variants, and AvatarCount comes from the carnivore base list
 * alone.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SpeciesAvatarManager : ScriptableObject
{
    public List<Sprite> CarnivoreSprites;
    public List<Sprite> CarnivoreVariantOneSprites;
    public List<Sprite> CarnivoreVariantTwoSprites;
    public List<Sprite> CarnivoreVariantThreeSprites;
    public List<Sprite> OmnivoreSprites;
    public List<Sprite> OmnivoreVariantOneSprites;
    public List<Sprite> OmnivoreVariantTwoSprites;
    public List<Sprite> OmnivoreVariantThreeSprites;
    public List<Sprite> OutlineSprites;

    public int NumVariants
    {
        get
        {
            return 4;
        }
    }

    /// <summary>
    /// Variants 1 to 3 select the variant lists, while 0 and any other value fall back to the base
    /// list. Example: (2, Carnivore, 5) returns CarnivoreSprites[2]. Outline ignores the variant,
    /// and any other avatar type uses the omnivore base list.
    /// </summary>
    public Sprite GetAvatarSprite(int avatarIndex, AvatarType avatarType, int variant = 0)
    {
        if (avatarType == AvatarType.Carnivore)
        {
            switch (variant)
            {
                case 1:
                    return CarnivoreVariantOneSprites[avatarIndex];
                case 2:
                    return CarnivoreVariantTwoSprites[avatarIndex];
                case 3:
                    return CarnivoreVariantThreeSprites[avatarIndex];
                default:
                    return CarnivoreSprites[avatarIndex];
            }
        }
        else if (avatarType == AvatarType.Omnivore)
        {
            switch (variant)
            {
                case 1:
                    return OmnivoreVariantOneSprites[avatarIndex];
                case 2:
                    return OmnivoreVariantTwoSprites[avatarIndex];
                case 3:
                    return OmnivoreVariantThreeSprites[avatarIndex];
                default:
                    return OmnivoreSprites[avatarIndex];
            }
        }
        else if (avatarType == AvatarType.Outline)
        {
            return OutlineSprites[avatarIndex];
        }
        else
        {
            //Default omnivore avatar
            return OmnivoreSprites[avatarIndex];
        }
    }

    /// <summary>
    /// The other lists are read with the same avatarIndex, so each needs at least this many entries
    /// for every counted index to work.
    /// </summary>
    public int AvatarCount
    {
        get
        {
            return CarnivoreSprites.Count;
        }
    }

    /// <summary>
    /// Runs when the asset is loaded or created; each list left null by serialisation becomes an
    /// empty list.
    /// </summary>
    void OnEnable()
    {
        if (CarnivoreSprites == null)
        {
            CarnivoreSprites = new List<Sprite>();
        }
        if (CarnivoreVariantOneSprites == null)
        {
            CarnivoreVariantOneSprites = new List<Sprite>();
        }
        if (CarnivoreVariantTwoSprites == null)
        {
            CarnivoreVariantTwoSprites = new List<Sprite>();
        }
        if (CarnivoreVariantThreeSprites == null)
        {
            CarnivoreVariantThreeSprites = new List<Sprite>();
        }
        if (OmnivoreSprites == null)
        {
            OmnivoreSprites = new List<Sprite>();
        }
        if (OmnivoreVariantOneSprites == null)
        {
            OmnivoreVariantOneSprites = new List<Sprite>();
        }
        if (OmnivoreVariantTwoSprites == null)
        {
            OmnivoreVariantTwoSprites = new List<Sprite>();
        }
        if (OmnivoreVariantThreeSprites == null)
        {
            OmnivoreVariantThreeSprites = new List<Sprite>();
        }
        if (OutlineSprites == null)
        {
            OutlineSprites = new List<Sprite>();
        }
    }
}
