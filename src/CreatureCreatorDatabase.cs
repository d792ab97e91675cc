/*
 * Builds a fixed table of 46 creature entries, each pairing a three-trait combination of
 * Core.API.CardType values with its position in the table, and finds an index from a combination.
 * The constructor fills CreatureCreatorData in a set order, and that order is the creature index
 * used elsewhere. A counter hands out the indices, and they are the keys the loader's file-name
 * switches expect for cases 0 through 45. GetCreatureIndexBasedOnTraitCombo runs the mapping
 * backwards, turning a trait combination into that same index. Every entry starts locked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class stores the data needed for each dinosaur species
/// </summary>
[Serializable]
public class CreatureCreatorDatabase
{
    /// <summary>
    /// Equals the number of entries the constructor adds (46); this class never derives it from the
    /// list, so the two stay in step only if they are edited together.
    /// </summary>
    public int CreatureCount = 46;
    /// <summary>
    /// Ordered table where an entry's list position is its creature index, so inserting or
    /// reordering entries shifts the index of every later creature and breaks its match with the
    /// index-keyed sprites and names the loader returns.
    /// </summary>
    public List<CreatureCreatorEntry> CreatureCreatorData = new List<CreatureCreatorEntry>();
    
    /// <summary>
    /// Populates the table in the fixed order that defines creature indices; every entry is created
    /// with IsUnlocked left at false because the optional argument is never passed.
    /// </summary>
    public CreatureCreatorDatabase()
    {
        // Post-increment passes the current value and then adds one, so the first Add below gets
        // 0, the second 1 and the last 45, which makes each entry's ProgressionLevel equal its
        // list position.
        int creatureIndex = 0;
        // The three traits are stored in the order written here; whether a lookup with the same
        // traits in another order finds this entry depends on TraitComboContainer.Equals.
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Burrowing, Core.API.CardType.CoOperation, Core.API.CardType.LongNeck), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Carnivore, Core.API.CardType.FatTissue, Core.API.CardType.Intelligence), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.CoOperation, Core.API.CardType.Horns, Core.API.CardType.Scavenger), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.DefensiveHerding, Core.API.CardType.Fertile, Core.API.CardType.Foraging), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Ambush, Core.API.CardType.Carnivore, Core.API.CardType.FatTissue), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.CoOperation, Core.API.CardType.Scavenger, Core.API.CardType.Symbiosis), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.DefensiveHerding, Core.API.CardType.Fertile, Core.API.CardType.Intelligence), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Burrowing, Core.API.CardType.FatTissue, Core.API.CardType.LongNeck), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Ambush, Core.API.CardType.Carnivore, Core.API.CardType.Intelligence), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Burrowing, Core.API.CardType.Foraging, Core.API.CardType.LongNeck), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Carnivore, Core.API.CardType.Climbing, Core.API.CardType.FatTissue), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Fertile, Core.API.CardType.Foraging, Core.API.CardType.Symbiosis), creatureIndex++));
        // As the thirteenth Add this entry gets creatureIndex 12; the trailing number counts from
        // 1, matching the _13 suffix the loader uses for index 12.
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.CoOperation, Core.API.CardType.HardShell, Core.API.CardType.WarningCall), creatureIndex++)); // 13
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.CoOperation, Core.API.CardType.Fertile, Core.API.CardType.Symbiosis), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Burrowing, Core.API.CardType.Climbing, Core.API.CardType.Foraging), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Carnivore, Core.API.CardType.Fertile, Core.API.CardType.PackHunting), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.CoOperation, Core.API.CardType.Symbiosis, Core.API.CardType.WarningCall), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.CoOperation, Core.API.CardType.FatTissue, Core.API.CardType.Foraging), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Carnivore, Core.API.CardType.Climbing, Core.API.CardType.PackHunting), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.CoOperation, Core.API.CardType.Foraging, Core.API.CardType.Symbiosis), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Ambush, Core.API.CardType.Carnivore, Core.API.CardType.PackHunting), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.CoOperation, Core.API.CardType.Foraging, Core.API.CardType.LongNeck), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Climbing, Core.API.CardType.CoOperation, Core.API.CardType.LongNeck), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.FatTissue, Core.API.CardType.HardShell, Core.API.CardType.Horns), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Ambush, Core.API.CardType.Carnivore, Core.API.CardType.Climbing), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Carnivore, Core.API.CardType.FatTissue, Core.API.CardType.PackHunting), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Carnivore, Core.API.CardType.Intelligence, Core.API.CardType.PackHunting), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.DefensiveHerding, Core.API.CardType.Foraging, Core.API.CardType.LongNeck), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.FatTissue, Core.API.CardType.Fertile, Core.API.CardType.Horns), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.CoOperation, Core.API.CardType.DefensiveHerding, Core.API.CardType.Intelligence), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.CoOperation, Core.API.CardType.DefensiveHerding, Core.API.CardType.Scavenger), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Climbing, Core.API.CardType.DefensiveHerding, Core.API.CardType.Fertile), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Climbing, Core.API.CardType.FatTissue, Core.API.CardType.HardShell), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.CoOperation, Core.API.CardType.HardShell, Core.API.CardType.Scavenger), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Climbing, Core.API.CardType.CoOperation, Core.API.CardType.Scavenger), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.CoOperation, Core.API.CardType.Horns, Core.API.CardType.WarningCall), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Fertile, Core.API.CardType.Foraging, Core.API.CardType.Horns), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.FatTissue, Core.API.CardType.HardShell, Core.API.CardType.Scavenger), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.FatTissue, Core.API.CardType.HardShell, Core.API.CardType.LongNeck), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.CoOperation, Core.API.CardType.Foraging, Core.API.CardType.Horns), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Burrowing, Core.API.CardType.CoOperation, Core.API.CardType.Intelligence), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Fertile, Core.API.CardType.Foraging, Core.API.CardType.HardShell), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Burrowing, Core.API.CardType.FatTissue, Core.API.CardType.Scavenger), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Foraging, Core.API.CardType.LongNeck, Core.API.CardType.Symbiosis), creatureIndex++));
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Burrowing, Core.API.CardType.FatTissue, Core.API.CardType.Foraging), creatureIndex++));
        // Last entry, index 45; the loader's file-name switches have cases 0 to 45 and throw for
        // any index past this one.
        CreatureCreatorData.Add(new CreatureCreatorEntry(new TraitComboContainer(Core.API.CardType.Foraging, Core.API.CardType.HardShell, Core.API.CardType.WarningCall), creatureIndex++));
    }

    /// <summary>
    /// Linear search that compares each entry's TraitCombo with the argument through Equals and
    /// returns the first matching list position. Example: a combination equal to the one in the
    /// second Add returns 1. Because the constructor assigns indices in list order, the result also
    /// equals that entry's ProgressionLevel for a freshly built table.
    /// </summary>
    public int GetCreatureIndexBasedOnTraitCombo(TraitComboContainer traitCombo)
    {
        for (int i = 0; i < CreatureCreatorData.Count; i++)
        {
            // Returning at the first hit means that if two entries ever held equal combinations,
            // only the earlier index could be found.
            if (CreatureCreatorData[i].TraitCombo.Equals(traitCombo))
                return i;
        }
        // No match, or an empty list, gives -1; callers must check for it, since the manager's
        // getters and the loader's sprite getters both throw for -1.
        return -1;
    }
}

/// <summary>
/// Stores data for creating each dinosaur species
/// </summary>
[Serializable]
public class CreatureCreatorEntry
{
    /// <summary>
    /// Set from the creatureIndex counter in the database constructor, so for entries built there
    /// it holds the zero-based table position, 0 to 45.
    /// </summary>
    public int ProgressionLevel;
    public TraitComboContainer TraitCombo;
    /// <summary>
    /// Starts false for every entry the database constructor creates, because that constructor
    /// never passes the optional argument.
    /// </summary>
    public bool IsUnlocked;

    public CreatureCreatorEntry(TraitComboContainer traitCombo, int progressionLevel, bool isUnlocked = false)
    {
        ProgressionLevel = progressionLevel;
        TraitCombo = traitCombo;
        IsUnlocked = isUnlocked;
    }
}
