/*
 * Controls how one campaign map marker looks and whether it can be clicked, based on its type and
 * state. Awake caches the renderers, the collider and a per-object material for watering holes,
 * and copies the inspector edge colours into four working fields. UpdateInteractable is called
 * after the state field is changed. It writes that state into the material's shader properties,
 * the glow child and the collider. Boats and base camps return from UpdateInteractable before
 * anything is changed.
 */
using DG.Tweening;


using UnityEngine;

//--------------------------------------------------------------------------------------------------
/// <summary>   Campaign map interactable object. </summary>
//--------------------------------------------------------------------------------------------------

public class CampaignMapInteractableObject : MonoBehaviour
{
    public enum CampaignMapInteractableObjectTypes { WateringHole, BaseCamp, Boat};
    /// <summary>
    /// The Boat state has no styling case, so it only reaches the final branch, which enables the
    /// collider and renderer.
    /// </summary>
    public enum CampaignMapInteractableObjectStates { Discovered, DiscoveredAndSelected, Complete, CompleteAndSelected, Upcoming, Future, Locked, Boat};
    public CampaignMapInteractableObjectTypes CampaignMapInteractableObjectType;
    public CampaignMapInteractableObjectStates CampaignMapInteractableObjectState;

    public Color HighlightedEdgeColor;
    public Color NormalEdgeColor;

    // Global reference to single, instanced material
    private Material _wateringHoleMaterialInstance;

    private Color _edgeDiscoveredNormalColor;
    private Color _edgeUndiscoveredNormalColor;
    private Color _edgeDiscoveredHighlightedColor;
    private Color _edgeUndiscoveredHighlightedColor;

    private MeshRenderer _meshRenderer;
    private MeshRenderer _glowMeshRenderer;
    private BoxCollider _boxCollider;

    public float PathPercent;
    private Material _dashedLineMaterial;

    public void GrowDashedLine()
    {
    }

    // Use this for initialization
    void Awake()
    {
        // Only watering holes get renderer and material references. UpdateInteractable exits early
        // for the other types, so it never reads these unset fields.
        if (CampaignMapInteractableObjectType == CampaignMapInteractableObjectTypes.WateringHole)
        {

            _meshRenderer = GetComponent<MeshRenderer>();

            // The watering hole needs a first child that holds a MeshRenderer, which is used as
            // the selection glow.
            _glowMeshRenderer = transform.GetChild(0).GetComponent<MeshRenderer>();
            // Reading .material gives this renderer its own material copy, so the property changes
            // in UpdateInteractable affect only this watering hole.
            _wateringHoleMaterialInstance = _meshRenderer.material;
        }

        _boxCollider = GetComponent<BoxCollider>();

        // All four edge fields start from the two inspector colours, so discovered and
        // undiscovered markers share the same normal edge and the same highlighted edge.
        _edgeUndiscoveredNormalColor = NormalEdgeColor;
        _edgeDiscoveredNormalColor = NormalEdgeColor;
        _edgeDiscoveredHighlightedColor = HighlightedEdgeColor;
        _edgeUndiscoveredHighlightedColor = HighlightedEdgeColor;
    }

    public void UpdateInteractable()
    {
        if (CampaignMapInteractableObjectType == CampaignMapInteractableObjectTypes.Boat)
            return;
        if (CampaignMapInteractableObjectType == CampaignMapInteractableObjectTypes.BaseCamp)
            return;

        // The selected states turn on ripple, the highlighted edge and the glow. The Complete
        // states desaturate by 0.75, and the plain Discovered states clear desaturation back to 0.
        switch (CampaignMapInteractableObjectState)
        {
            case CampaignMapInteractableObjectStates.Discovered:
                _wateringHoleMaterialInstance.SetFloat("_DiscoveredUndiscovered", 0f);
                _wateringHoleMaterialInstance.SetFloat("_Desaturate", 0f);
                _wateringHoleMaterialInstance.SetColor("_EdgeNormal", _edgeDiscoveredNormalColor);
                _wateringHoleMaterialInstance.SetFloat("_RippleAmount", 0f);
                _glowMeshRenderer.enabled = false;
                break;
            case CampaignMapInteractableObjectStates.DiscoveredAndSelected:
                _wateringHoleMaterialInstance.SetFloat("_DiscoveredUndiscovered", 0f);
                _wateringHoleMaterialInstance.SetFloat("_Desaturate", 0f);
                _wateringHoleMaterialInstance.SetColor("_EdgeNormal", _edgeDiscoveredHighlightedColor);
                _wateringHoleMaterialInstance.SetFloat("_RippleAmount", 1f);
                _glowMeshRenderer.enabled = true;
                break;
            case CampaignMapInteractableObjectStates.CompleteAndSelected:
                _wateringHoleMaterialInstance.SetFloat("_DiscoveredUndiscovered", 0f);
                _wateringHoleMaterialInstance.SetFloat("_Desaturate", .75f);
                _wateringHoleMaterialInstance.SetColor("_EdgeNormal", _edgeDiscoveredHighlightedColor);
                _wateringHoleMaterialInstance.SetFloat("_RippleAmount", 1f);
                _glowMeshRenderer.enabled = true;
                break;
            case CampaignMapInteractableObjectStates.Complete:
                _wateringHoleMaterialInstance.SetFloat("_DiscoveredUndiscovered", 0f);
                _wateringHoleMaterialInstance.SetFloat("_Desaturate", .75f);
                _wateringHoleMaterialInstance.SetColor("_EdgeNormal", _edgeDiscoveredNormalColor);
                _wateringHoleMaterialInstance.SetFloat("_RippleAmount", 0f);
                _glowMeshRenderer.enabled = false;
                break;
            // Upcoming sets only the undiscovered blend and the ripple. Desaturation and edge
            // colour keep whatever values an earlier call left on the material.
            case CampaignMapInteractableObjectStates.Upcoming:
                _wateringHoleMaterialInstance.SetFloat("_DiscoveredUndiscovered", 1f);
                _wateringHoleMaterialInstance.SetFloat("_RippleAmount", 0f);
                _glowMeshRenderer.enabled = false;
                break;
            // Locked and Future only hide the glow and leave every material property as it was
            // last set.
            case CampaignMapInteractableObjectStates.Locked:
                _glowMeshRenderer.enabled = false;
                break;
            case CampaignMapInteractableObjectStates.Future:
                _glowMeshRenderer.enabled = false;
                break;
        }

        // If the object is Future, turn it off (both collider and renderer enabled = false)
        if (CampaignMapInteractableObjectState == CampaignMapInteractableObjectStates.Future)
        {
            _boxCollider.enabled = false;
            _meshRenderer.enabled = false;
        }
        // If the object is Upcoming, only turn off the collider
        else if (CampaignMapInteractableObjectState == CampaignMapInteractableObjectStates.Upcoming)
        {
            _boxCollider.enabled = false;
            _meshRenderer.enabled = true;
        }
        // All other states mean the level is ready, or may already be finished, so just make sure they're turned on
        else
        {
            // Locked also lands here, so a locked marker stays visible and its collider stays
            // enabled.
            _boxCollider.enabled = true;
            _meshRenderer.enabled = true;
        }
    }

}
