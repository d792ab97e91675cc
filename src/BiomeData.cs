/// <summary>
/// Plain serializable holder that groups a biome's scene object, renderers, plant transform and
/// float list so Unity can store them as one field.
/// </summary>
[System.Serializable]
public class BiomeData {
    public UnityEngine.GameObject ParentObject;
    public UnityEngine.Transform DynamicPlants;
    public UnityEngine.MeshRenderer TerrainRenderer;
    public System.Collections.Generic.List<float> LushZones;
    public System.Collections.Generic.List<UnityEngine.MeshRenderer> WaterMeshRenderers;
}
