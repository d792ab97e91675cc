using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The play space terrain. The biome hands it its terrain renderer and the parent of its dynamic
/// plants.
/// </summary>
public class DynamicTerrain : MonoBehaviour
{
    public MeshRenderer TerrainRenderer;
    public Transform DynamicPlantsParent;
    public bool DynamicPlantsEnabled;

    private List<GameObject> _dynamicPlants = new List<GameObject>();

    /// <summary>
    /// Takes over the plants under DynamicPlantsParent, shown while DynamicPlantsEnabled.
    /// </summary>
    public void AssignDynamicPlants()
    {
        RemoveDynamicPlants();
        for (int i = 0; i < DynamicPlantsParent.childCount; i++)
        {
            GameObject plant = DynamicPlantsParent.GetChild(i).gameObject;
            plant.SetActive(DynamicPlantsEnabled);
            _dynamicPlants.Add(plant);
        }
    }

    /// <summary>
    /// Hides the plants taken over before and lets them go.
    /// </summary>
    public void RemoveDynamicPlants()
    {
        foreach (GameObject plant in _dynamicPlants)
        {
            if (plant != null)
            {
                plant.SetActive(false);
            }
        }
        _dynamicPlants.Clear();
    }
}
