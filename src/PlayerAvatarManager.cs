/*
 * Asset that returns player avatar sprites and colours by index and stores AI avatar sprites,
 * three per personality, and primary and secondary colours per difficulty. The AI data lives in
 * dictionaries, which Unity does not serialise, so OnBeforeSerialize flattens them into parallel
 * lists and OnAfterDeserialize rebuilds the dictionaries from those lists. OnEnable creates the
 * dictionaries, with an entry for every enum value, when they do not yet exist. The AI getters and
 * setters first add any missing key with a default value, so a lookup never fails on an unknown
 * key. Sprites are keyed only by personality and colours only by difficulty.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.API;
using System;

[Serializable]
public class PlayerAvatarManager : ScriptableObject, ISerializationCallbackReceiver
{
    public List<Sprite> PlayerSprites;
    public List<Color> PrimaryColors;
    public List<Color> SecondaryColors;
    [SerializeField]
    List<AIDifficulty> _aiDifficulties;
    [SerializeField]
    List<AIPersonality> _aiPersonalities;
    [SerializeField]
    List<Sprite> _aiSprites1;
    [SerializeField]
    List<Sprite> _aiSprites2;
    [SerializeField]
    List<Sprite> _aiSprites3;
    [SerializeField]
    List<Color> _aiPrimaryColors;
    [SerializeField]
    List<Color> _aiSecondaryColors;
    /// <summary>
    /// Every add touches all three sprite dictionaries together, so they always hold the same
    /// personalities.
    /// </summary>
    Dictionary<AIPersonality, Sprite> _aiSpriteDict1;
    Dictionary<AIPersonality, Sprite> _aiSpriteDict2;
    Dictionary<AIPersonality, Sprite> _aiSpriteDict3;
    Dictionary<AIDifficulty, Color> _aiPimaryDict, _aiSecondDict;

    /// <summary>
    /// These index lookups do no range check, so an index outside the list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public Sprite GetAvatarSprite(int avatarIndex)
    {
        return PlayerSprites[avatarIndex];
    }

    public Color GetPrimaryColor(int colorIndex)
    {
        return PrimaryColors[colorIndex];
    }

    public Color GetSecondaryColor(int colorIndex)
    {
        return SecondaryColors[colorIndex];
    }

    public int AvatarCount
    {
        get
        {
            return PlayerSprites.Count;
        }
    }

    /// <summary>
    /// Only PrimaryColors is counted, so SecondaryColors needs at least as many entries for the
    /// same indices to be valid.
    /// </summary>
    public int ColorCount
    {
        get
        {
            return PrimaryColors.Count;
        }
    }

    /// <summary>
    /// A missing personality is added with null in all three sets, so the result is null rather
    /// than an exception. avatarNumber 0 selects the first set, 1 the second, and any other value,
    /// including a negative one, the third.
    /// </summary>
    public Sprite GetAIAvatarSprite(AIDifficulty difficulty, AIPersonality personality, int avatarNumber = 0)
    {
        if (!_aiSpriteDict1.ContainsKey(personality))
        {
            _aiSpriteDict1.Add(personality, null);
            _aiSpriteDict2.Add(personality, null);
            _aiSpriteDict3.Add(personality, null);
        }
        if (avatarNumber == 0)
            return _aiSpriteDict1[personality];
        else if (avatarNumber == 1)
            return _aiSpriteDict2[personality];
        else
            return _aiSpriteDict3[personality];
    }

    /// <summary>
    /// An unknown difficulty is added as white, so the first read returns white.
    /// </summary>
    public Color GetAIPrimaryColor(AIDifficulty difficulty, AIPersonality personality)
    {
        if (!_aiPimaryDict.ContainsKey(difficulty))
        {
            _aiPimaryDict.Add(difficulty, Color.white);
        }
        return _aiPimaryDict[difficulty];
    }

    public Color GetAISecondaryColor(AIDifficulty difficulty, AIPersonality personality)
    {
        if (!_aiSecondDict.ContainsKey(difficulty))
        {
            _aiSecondDict.Add(difficulty, Color.white);
        }
        return _aiSecondDict[difficulty];
    }

    /// <summary>
    /// Unlike the getter, a number other than 0, 1 or 2 stores nothing, although the personality
    /// key is still added.
    /// </summary>
    public void SetAIAvatarSprite(AIDifficulty difficulty, AIPersonality personality, Sprite sprite, int number = 0)
    {
        if (!_aiSpriteDict1.ContainsKey(personality))
        {
            _aiSpriteDict1.Add(personality, null);
            _aiSpriteDict2.Add(personality, null);
            _aiSpriteDict3.Add(personality, null);
        }
        if (number == 0)
            _aiSpriteDict1[personality] = sprite;
        else if (number == 1)
            _aiSpriteDict2[personality] = sprite;
        else if (number == 2)
            _aiSpriteDict3[personality] = sprite;
    }

    public void SetAIPrimaryColor(AIDifficulty difficulty, AIPersonality personality, Color color)
    {
        if (!_aiPimaryDict.ContainsKey(difficulty))
        {
            _aiPimaryDict.Add(difficulty, Color.white);
        }
        _aiPimaryDict[difficulty] = color;
    }

    public void SetAISecondaryColor(AIDifficulty difficulty, AIPersonality personality, Color color)
    {
        if (!_aiSecondDict.ContainsKey(difficulty))
        {
            _aiSecondDict.Add(difficulty, Color.white);
        }
        _aiSecondDict[difficulty] = color;
    }

    /// <summary>
    /// Null player lists become empty lists. The AI dictionaries are built only when _aiSpriteDict1
    /// is still null, so dictionaries already set by OnAfterDeserialize are kept. Fresh entries
    /// hold a null sprite and new Color(), which is transparent black, unlike the white the getters
    /// add.
    /// </summary>
    void OnEnable()
    {
        if (PlayerSprites == null)
        {
            PlayerSprites = new List<Sprite>();
        }
        if (PrimaryColors == null)
        {
            PrimaryColors = new List<Color>();
        }
        if (SecondaryColors == null)
        {
            SecondaryColors = new List<Color>();
        }

        if (_aiSpriteDict1 == null)
        {
            _aiSpriteDict1 = new Dictionary<AIPersonality, Sprite> ();
            _aiSpriteDict2 = new Dictionary<AIPersonality, Sprite> ();
            _aiSpriteDict3 = new Dictionary<AIPersonality, Sprite> ();
            _aiPimaryDict = new Dictionary<AIDifficulty, Color> ();
            _aiSecondDict = new Dictionary<AIDifficulty, Color> ();
            foreach (AIPersonality p in Enum.GetValues(typeof(AIPersonality)))
            {
                _aiSpriteDict1.Add(p, null);
                _aiSpriteDict2.Add(p, null);
                _aiSpriteDict3.Add(p, null);
            }
            foreach (AIDifficulty d in Enum.GetValues(typeof(AIDifficulty)))
            {
                _aiPimaryDict.Add(d, new Color());
                _aiSecondDict.Add(d, new Color());
            }
        }
    }

    /// <summary>
    /// Only _aiDifficulties is tested, because all seven lists are created and cleared together.
    /// One row is written per dictionary key; for example, three personalities give three entries
    /// in _aiPersonalities and in each sprite list.
    /// </summary>
    public void OnBeforeSerialize()
    {
        if (_aiDifficulties != null)
        {
            _aiDifficulties.Clear();
            _aiPersonalities.Clear();
            _aiSprites1.Clear();
            _aiSprites2.Clear();
            _aiSprites3.Clear();
            _aiPrimaryColors.Clear();
            _aiSecondaryColors.Clear();
        }
        else
        {
            _aiDifficulties = new List<AIDifficulty>();
            _aiPersonalities = new List<AIPersonality>();
            _aiSprites1 = new List<Sprite>();
            _aiSprites2 = new List<Sprite>();
            _aiSprites3 = new List<Sprite>();
            _aiPrimaryColors = new List<Color>();
            _aiSecondaryColors = new List<Color>();
        }

        foreach (KeyValuePair<AIPersonality, Sprite> kvp in _aiSpriteDict1)
        {
            _aiPersonalities.Add(kvp.Key);
            _aiSprites1.Add(_aiSpriteDict1[kvp.Key]);
            _aiSprites2.Add(_aiSpriteDict2[kvp.Key]);
            _aiSprites3.Add(_aiSpriteDict3[kvp.Key]);
        }
        foreach (KeyValuePair<AIDifficulty, Color> kvp in _aiPimaryDict)
        {
            _aiDifficulties.Add(kvp.Key);
            _aiPrimaryColors.Add(_aiPimaryDict[kvp.Key]);
            _aiSecondaryColors.Add(_aiSecondDict[kvp.Key]);
        }
    }

    /// <summary>
    /// Rebuilds every dictionary from scratch. A key repeated in the lists is added once, and later
    /// rows overwrite earlier ones. The sprite and colour lists must be at least as long as their
    /// key lists, or the indexing throws.
    /// </summary>
    public void OnAfterDeserialize()
    {
        _aiSpriteDict1 = new Dictionary<AIPersonality, Sprite> ();
        _aiSpriteDict2 = new Dictionary<AIPersonality, Sprite> ();
        _aiSpriteDict3 = new Dictionary<AIPersonality, Sprite> ();
        _aiPimaryDict = new Dictionary<AIDifficulty, Color> ();
        _aiSecondDict = new Dictionary<AIDifficulty, Color> ();
        for (int i = 0; i < _aiPersonalities.Count; ++i)
        {
            if (!_aiSpriteDict1.ContainsKey(_aiPersonalities[i]))
            {
                _aiSpriteDict1.Add(_aiPersonalities[i], null);
                _aiSpriteDict2.Add(_aiPersonalities[i], null);
                _aiSpriteDict3.Add(_aiPersonalities[i], null);
            }
            _aiSpriteDict1[_aiPersonalities[i]] = _aiSprites1[i];
            _aiSpriteDict2[_aiPersonalities[i]] = _aiSprites2[i];
            _aiSpriteDict3[_aiPersonalities[i]] = _aiSprites3[i];
        }
        for (int i = 0; i < _aiDifficulties.Count; ++i)
        {
            if (!_aiPimaryDict.ContainsKey(_aiDifficulties[i]))
            {
                _aiPimaryDict.Add(_aiDifficulties[i], new Color());
                _aiSecondDict.Add(_aiDifficulties[i], new Color());
            }
            _aiPimaryDict[_aiDifficulties[i]] = _aiPrimaryColors[i];
            _aiSecondDict[_aiDifficulties[i]] = _aiSecondaryColors[i];
        }
    }
}
