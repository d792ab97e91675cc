/*
 * Loads the biome chosen in the main menu under this object, starts its ambience, and chooses full
 * or bare-bones detail from the quality level. Awake copies the choice from PlatformManager and
 * Start passes it to SwitchBiome, which can also be called later to replace the biome. SwitchBiome
 * then either links DynamicTerrainControl to the new dataset's renderer and dynamic plants or
 * clears those links.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// The values are switch indices and also form the Resources path through their names, so the names
/// must match the prefab names.
/// </summary>
public enum Biome
{
    Desert,
    Pastoral,
    Jungle,
}

// Check which biome was selected in the main menu and render that biome's scene
public class BiomeSelector : MonoBehaviour
{
    public BiomeDataSet[] BiomeDataSets;
    public DynamicTerrain DynamicTerrainControl;
    public int BiomeToUse;

    private const string SFX_DESERT = "Ambience Desert";
    private const string SFX_JUNGLE = "Ambience Jungle";
    private const string SFX_PASTORAL = "Ambience Pastoral";
    private const string SFX_WATER = "Ambience Water";

    void Awake()
    {
        BiomeToUse = (int)PlatformManager.Instance.SelectedBiome;
    }

    void Start()
    {
        SwitchBiome(BiomeToUse);
    }

    public void UpdateBiomeQuality()
    {
    }

    // Instantiate the appropriate biome dataset gameobject
    public void SwitchBiome(int newBiomeIndex)
    {

        // Only the first child is removed, and Destroy runs at the end of the frame, so the old
        // biome still exists for the rest of this call.
        if (transform.childCount > 0)
        {
            Destroy(transform.GetChild(0).gameObject);
        }

        // Water ambience starts only if it is not already playing, but the biome ambience is
        // played on every call.
        if (!MasterAudio.IsSoundGroupPlaying(SFX_WATER))
            MasterAudio.PlaySoundAndForget(SFX_WATER, 1f);

        switch (newBiomeIndex)
        {
            case (int)Biome.Desert:
                MasterAudio.PlaySoundAndForget(SFX_DESERT, 1f);
                break;
            case (int)Biome.Jungle:
                MasterAudio.PlaySoundAndForget(SFX_JUNGLE, 1f);
                break;
            case (int)Biome.Pastoral:
                MasterAudio.PlaySoundAndForget(SFX_PASTORAL, 1f);
                break;
        }

        // The enum name builds the path. For example, index 2 loads Biomes/Biome_Jungle.
        BiomeDataSet biomeDataSet = Instantiate(Resources.Load<BiomeDataSet>("Biomes/Biome_" + (Biome)newBiomeIndex));
        biomeDataSet.gameObject.transform.SetParent(transform);

        int qualIndex = QualitySettings.GetQualityLevel();

        // Quality levels 0 and 1 give bare bones, and levels 2 and up keep the full biome.
        if (qualIndex > 1)
        {
            biomeDataSet.ToggleBareBones(false);
        }
        else
        {
            biomeDataSet.ToggleBareBones(true);
        }

        Debug.LogWarning("Quality Level: " + qualIndex);

        if (biomeDataSet.IsBareBones)
        {
            DynamicTerrainControl.TerrainRenderer = null;
            DynamicTerrainControl.DynamicPlantsParent = null;
            DynamicTerrainControl.DynamicPlantsEnabled = false;
            DynamicTerrainControl.RemoveDynamicPlants();
        }
        else
        {
            DynamicTerrainControl.TerrainRenderer = biomeDataSet.TerrainRenderer;
            DynamicTerrainControl.DynamicPlantsParent = biomeDataSet.DynamicPlants;
            DynamicTerrainControl.DynamicPlantsEnabled = true;
            DynamicTerrainControl.AssignDynamicPlants();
        }
    }
}
