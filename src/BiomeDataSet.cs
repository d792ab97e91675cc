using System.Collections.Generic;
using UnityEngine;

// Bring all biome-specific gameobjects and prefabs into one location
public class BiomeDataSet : MonoBehaviour
{
    public Transform DynamicPlants, StaticPlants;
    public Transform Effects;
    public MeshRenderer TerrainRenderer;
    public List<MeshRenderer> WaterMeshRenderers;
    public Material BareBonesTerrainMaterial, DynamicTerrainMaterial;
    public bool IsBareBones;

    // Turn off biome objects deemed unnecessary for performance reasons
    public void ToggleBareBones(bool isBareBones)
    {
        // The flag is stored before anything is switched off, because BiomeSelector reads
        // IsBareBones right after this call to decide whether DynamicTerrain gets the renderer and
        // plants.
        IsBareBones = isBareBones;

        // Only switches things off; passing false leaves objects and material as they already are
        // in the prefab.
        if (IsBareBones)
        {
            DynamicPlants.gameObject.SetActive(false);
            StaticPlants.gameObject.SetActive(false);
            Effects.gameObject.SetActive(false);

            TerrainRenderer.material = BareBonesTerrainMaterial;
        }
    }
}
