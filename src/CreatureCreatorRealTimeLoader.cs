/*
 * Resolves a creature index to its Creature Creator sketch sprite, title sprite and commissioner
 * string at run time, loading sprites from Resources on first request and caching them in static
 * dictionaries. The two sprite getters map the index to a file name through a 46-case switch,
 * build a path under CreatureCreator/ with a Sketches/ or CreatureNames/ subfolder, and store the
 * loaded result keyed by index. Because the caches are static, every instance shares them and they
 * persist across scenes until ClearDictionaries empties them. The indices are the ones given by
 * the database's table order, 0 to 45.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CreatureCreatorRealTimeLoader : MonoBehaviour
{
    /// <summary>
    /// Resources.Load paths are relative to a Resources folder and carry no file extension, so the
    /// switch names below are appended as they are.
    /// </summary>
    private static string _path = "CreatureCreator/";
    private static string _creatureSketchesFolder = "Sketches/";
    private static string _creatureNamesFolder = "CreatureNames/";

    /// <summary>
    /// Caches keyed by creature index; whatever Resources.Load returns is stored, including null
    /// when no sprite exists at the path, and a cached null is returned on later calls without a
    /// new load until the dictionaries are cleared.
    /// </summary>
    private static Dictionary<int, Sprite> _creatureCreatorSketches = new Dictionary<int, Sprite>();
    private static Dictionary<int, Sprite> _creatureCreatorTitles = new Dictionary<int, Sprite>();

    /// <summary>
    /// Drops every cached sprite reference so the next getter call for each index loads again from
    /// Resources; this call does not unload the sprites themselves.
    /// </summary>
    public static void ClearDictionaries()
    {
        _creatureCreatorSketches.Clear();
        _creatureCreatorTitles.Clear();
    }

    /// <summary>
    /// Load-once lookup: the first call for an index builds the file name and loads it, and later
    /// calls return the cached sprite. Example: index 2 loads
    /// CreatureCreator/Sketches/CC_Scavenger_Horns_Cooperation_3. An index outside 0 to 45 throws
    /// from the file-name switch before anything is written, so a bad index is never cached.
    /// </summary>
    public static Sprite GetCreatureCreatorImage(int creatureIndex)
    {
        if (!_creatureCreatorSketches.ContainsKey(creatureIndex))
            _creatureCreatorSketches[creatureIndex] = Resources.Load<Sprite>(_path + _creatureSketchesFolder + GetCreatureCreatorSketchFileName(creatureIndex));
            
        // The indexer read cannot miss here because the key was ensured just above.
        return _creatureCreatorSketches[creatureIndex];
    }

    /// <summary>
    /// Same load-once pattern as the sketch getter, reading title file names from the
    /// CreatureNames/ subfolder into a separate cache, so the sketch and header for one index are
    /// cached independently.
    /// </summary>
    public static Sprite GetCreatureCreatorHeader(int creatureIndex)
    {
        if (!_creatureCreatorTitles.ContainsKey(creatureIndex))
            _creatureCreatorTitles[creatureIndex] = Resources.Load<Sprite>(_path + _creatureNamesFolder + GetCreatureCreatorNamesFileName(creatureIndex));

        return _creatureCreatorTitles[creatureIndex];
    }

    /// <summary>
    /// Unlike the two sprite getters this neither caches nor throws: any index, including -1 or one
    /// above 45, yields a string, which is empty when the index has no listed name.
    /// </summary>
    public static string GetCreatureCreatorCommissioner(int creatureIndex)
    {
        return GetCreatureCreatorCommissionerName(creatureIndex);
    }


    /// <summary>
    /// This is for retrieving the sketch file name for a particular dinosaur species that unlocked in the Creature Creator
    /// </summary>
    /// <param name="index">Index for the sprite, which should line up with the index of the creature</param>
    /// <returns>The file name of the sprite for a Creature Creator dinosaur</returns>
    private static string GetCreatureCreatorSketchFileName(int index)
    {
        // Each name ends in the index plus one, so case 0 ends in _1 and case 45 in _46. The trait
        // words follow neither the order nor always the spelling of the database's
        // TraitComboContainer arguments, so the names cannot be built from the combos and must be
        // kept in this table.
        switch (index)
        {
            case 0:
                return "CC_Burrowing_LongNeck_Cooperation_1";
            case 1:
                return "CC_Carnivore_FatTissue_Intelligence_2";
            case 2:
                return "CC_Scavenger_Horns_Cooperation_3";
            case 3:
                return "CC_Fertile_DefensiveHerding_Foraging_4";
            case 4:
                return "CC_Carnivore_Ambush_FatTissue_5";
            case 5:
                return "CC_Scavenger_Symbiosis_Cooperation_6";
            case 6:
                return "CC_DefensiveHerding_Fertile_Intelligence_7";
            case 7:
                return "CC_Burrowing_LongNeck_FatTissue_8";
            case 8:
                return "CC_Carnivore_Ambush_Intelligence_9";
            case 9:
                return "CC_Burrowing_Foraging_LongNeck_10";
            case 10:
                return "CC_Carnivore_Climbing_FatTissue_11";
            case 11:
                return "CC_Fertile_Symbiosis_Foraging_12";
            case 12:
                return "CC_WarningCall_HardShell_Cooperation_13";
            case 13:
                return "CC_Fertile_Symbiosis_Cooperation_14";
            case 14:
                return "CC_Climbing_Burrowing_Foraging_15";
            case 15:
                return "CC_Carnivore_PackHunting_Fertile_16";
            case 16:
                return "CC_Cooperation_Symbiosis_WarningCall_17";
            case 17:
                return "CC_Foraging_FatTissue_Cooperation_18";
            case 18:
                return "CC_Carnivore_Climbing_PackHunting_19";
            case 19:
                return "CC_Symbiosis_Foraging_Cooperation_20";
            case 20:
                return "CC_Carnivore_Ambush_PackHunting_21";
            case 21:
                return "CC_Longneck_Foraging_Cooperation_22";
            case 22:
                return "CC_Climbing_Cooperation_Longneck_23";
            case 23:
                return "CC_Hardshell_FatTissue_Horns_24";
            case 24:
                return "CC_Climbing_Carnivore_Ambush_25";
            case 25:
                return "CC_Carnivore_PackHunting_FatTissue_26";
            case 26:
                return "CC_Carnivore_PackHunting_Intelligence_27";
            case 27:
                return "CC_Foraging_LongNeck_DefensiveHerding_28";
            case 28:
                return "CC_Horns_Fertile_FatTissue_29";
            case 29:
                return "CC_DefensiveHerding_Intelligence_Cooperation_30";
            case 30:
                return "CC_DefensiveHerding_Scavenger_Cooperation_31";
            case 31:
                return "CC_Fertile_Climbing_DefensiveHerding_32";
            case 32:
                return "CC_Climbing_Hardshell_FatTissue_33";
            case 33:
                return "CC_Scavenger_Hardshell_Cooperation_34";
            case 34:
                return "CC_Scavenger_Climbing_Cooperation_35";
            case 35:
                return "CC_WarningCall_Horns_Cooperation_36";
            case 36:
                return "CC_Fertile_Horns_Foraging_37";
            case 37:
                return "CC_Scavenger_Hardshell_FatTissue_38";
            case 38:
                return "CC_Longneck_Hardshell_FatTissue_39";
            case 39:
                return "CC_Foraging_Horns_Cooperation_40";
            case 40:
                return "CC_Intelligence_Burrowing_Cooperation_41";
            case 41:
                return "CC_Fertile_Hardshell_Foraging_42";
            case 42:
                return "CC_Scavenger_Burrowing_FatTissue_43";
            case 43:
                return "CC_LongNeck_Symbiosis_Foraging_44";
            case 44:
                return "CC_FatTissue_Burrowing_Foraging_45";
            case 45:
                return "CC_WarningCall_Hardshell_Foraging_46";
            // Any index outside 0 to 45 ends here, so an unmapped index never produces a path or
            // reaches the cache.
            default:
                throw new System.Exception("Index incorrect for Creature Creator");
        }
    }

    private static string GetCreatureCreatorNamesFileName(int index)
    {
        // Titles use the same index-plus-one suffix as the sketches but add a CC_Title_ prefix and
        // join trait words with hyphens. Compound traits are spelled inconsistently between
        // entries (Fat-Tissue in case 1 beside FatTissue in case 7), so each string must match its
        // asset name exactly.
        switch (index)
        {
            case 0:
                return "CC_Title_Burrowing-LongNeck-Cooperation_1";
            case 1:
                return "CC_Title_Carnivore-Fat-Tissue-Intelligence_2";
            case 2:
                return "CC_Title_Scavenger-Horns-Cooperation_3";
            case 3:
                return "CC_Title_Fertile-Defensive-Herding-Foraging_4";
            case 4:
                return "CC_Title_Carnivore-Ambush-Fat-Tissue_5";
            case 5:
                return "CC_Title_Scavenger-Symbiosis-Cooperation_6";
            case 6:
                return "CC_Title_Defensive-Herding-Fertile-Intelligence_7";
            case 7:
                return "CC_Title_Burrowing-LongNeck-FatTissue_8";
            case 8:
                return "CC_Title_Carnivore-Ambush-Intelligence_9";
            case 9:
                return "CC_Title_Burrowing-Foraging-LongNeck_10";
            case 10:
                return "CC_Title_Carnivore-Climbing-Fat-Tissue_11";
            case 11:
                return "CC_Title_Fertile-Symbiosis-Foraging_12";
            case 12:
                return "CC_Title_Warning-Call-Hard-Shell-Cooperation_13";
            case 13:
                return "CC_Title_Fertile-Symbiosis-Cooperation_14";
            case 14:
                return "CC_Title_Climbing-Burrowing-Foraging_15";
            case 15:
                return "CC_Title_Carnivore-Pack-Hunting-Fertile_16";
            case 16:
                return "CC_Title_Cooperation-Symbiosis-Warning-Call_17";
            case 17:
                return "CC_Title_Foraging-Fat-Tissue-Cooperation_18";
            case 18:
                return "CC_Title_Carnivore-Climbing-Pack-Hunting_19";
            case 19:
                return "CC_Title_Symbiosis-Foraging-Cooperation_20";
            case 20:
                return "CC_Title_Carnivore-Ambush-Pack-Hunting_21";
            case 21:
                return "CC_Title_Long-Neck-Foraging-Cooperation_22";
            case 22:
                return "CC_Title_Climbing-Cooperation-Long-Neck_23";
            case 23:
                return "CC_Title_Hard-Shell-Fat-Tissue-Horns_24";
            case 24:
                return "CC_Title_Climbing-Carnivore-Ambush_25";
            case 25:
                return "CC_Title_Carnivore-Pack-Hunting-Fat-Tissue_26";
            case 26:
                return "CC_Title_Carnivore-Pack-Hunting-Intelligence_27";
            case 27:
                return "CC_Title_Foraging-Long-Neck-Defensive-Herding_28";
            case 28:
                return "CC_Title_Horns-Fertile-Fat-Tissue_29";
            case 29:
                return "CC_Title_Defensive-Herding-Intelligence-Cooperation_30";
            case 30:
                return "CC_Title_Defensive-Herding-Scavenger-Cooperation_31";
            case 31:
                return "CC_Title_Fertile-Climbing-Defensive-Herding_32";
            case 32:
                return "CC_Title_Climbing-Hard-Shell-Fat-Tissue_33";
            case 33:
                return "CC_Title_Scavenger-Hard-Shell-Cooperation_34";
            case 34:
                return "CC_Title_Scavenger-Climbing-Cooperation_35";
            case 35:
                return "CC_Title_Warning-Call-Horns-Cooperation_36";
            case 36:
                return "CC_Title_Fertile-Horns-Foraging_37";
            case 37:
                return "CC_Title_Scavenger-Hard-Shell-Fat-Tissue_38";
            case 38:
                return "CC_Title_Long-Neck-Hard-Shell-Fat-Tissue_39";
            case 39:
                return "CC_Title_Foraging-Horns-Cooperation_40";
            case 40:
                return "CC_Title_Intelligence-Burrowing-Cooperation_41";
            case 41:
                return "CC_Title_Fertile-Hard-Shell-Foraging_42";
            case 42:
                return "CC_Title_Scavenger-Burrowing-Fat-Tissue_43";
            case 43:
                return "CC_Title_Long-Neck-Symbiosis-Foraging_44";
            case 44:
                return "CC_Title_Fat-Tissue-Burrowing-Foraging_45";
            case 45:
                return "CC_Title_Warning-Call-Hard-Shell-Foraging_46";
            // Same out-of-range rule as the sketch names, so the header getter throws for exactly
            // the indices the image getter throws for.
            default:
                throw new System.Exception("Index incorrect for Creature Creator");
        }
    }

    private static string GetCreatureCreatorCommissionerName(int index)
    {
        // Only 17 of the 46 indices have a listed string; every other index falls through to the
        // default.
        switch (index)
        {
            case 0:
                return "Jordan Fielding";
            case 1:
                return "Casey Rowntree";
            case 8:
                return "Morgan Tally";
            case 9:
                return "Riley Ashgrove";
            case 14:
                return "Taylor Brennick";
            case 15:
                return "Sam Vortland";
            case 16:
                return "Avery Quill";
            case 19:
                return "Jamie Holcroft";
            case 21:
                return "Robin Thane Westley";
            case 22:
                return "Drew Pembury";
            case 26:
                return "Quinn Alvaro";
            case 27:
                return "Skyler Brandt";
            case 28:
                return "Hayden Mercer";
            case 29:
                return "@FernValley42";
            case 30:
                return "@SleepyOtter";
            case 31:
                return "@QuietRiverFox";
            case 32:
                return "@nightfall7712";
            // Returning an empty string instead of throwing lets callers treat any index, valid or
            // not, as having no name.
            default:
                return string.Empty;
        }
    }
}
