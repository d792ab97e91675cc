using System;

/// <summary>
/// Three traits that make a Creature Creator species. The traits are kept in alphabetical order,
/// so combos of the same traits are equal whatever order they were given in.
/// </summary>
[Serializable]
public class TraitComboContainer
{
    public string[] Traits;

    public TraitComboContainer(string firstTrait, string secondTrait, string thirdTrait)
    {
        Traits = new string[] { firstTrait, secondTrait, thirdTrait };
        Array.Sort(Traits, StringComparer.Ordinal);
    }

    public override bool Equals(object obj)
    {
        TraitComboContainer other = obj as TraitComboContainer;
        return other != null && ToString() == other.ToString();
    }

    public override int GetHashCode()
    {
        return ToString().GetHashCode();
    }

    public override string ToString()
    {
        return string.Join(",", Traits);
    }
}
