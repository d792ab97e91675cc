/*
 * Moves two transforms to mirrored positions on their local X axis based on the main camera's
 * aspect ratio, and tweens them between a normal and a zoom offset. Awake caches Camera.main, and
 * Awake and Update each call AdjustPositionsBasedOnAspectRatio whenever the camera's aspect
 * differs from the last value it stored. The ratio is sorted into an index from 0 to 4, and that
 * index selects an entry of AspectRatioDataSets, so the array needs five entries for the widest
 * screens. The slide and distance methods read the same index, so they follow the most recent
 * adjustment.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class AspectRatioData
{
    public string AspectRatioType;
    public float NormalDistance;
    public float ZoomDistance;
}

/// <summary>
/// A class which adjusts the distance from the center
/// of the screen to the object based on what the screens
/// aspect ratio is.
/// </summary>
[ExecuteInEditMode]
public class AspectRatioAdjuster : MonoBehaviour
{
    public Transform LeftObject;
    public Transform RightObject;
    public MovementAxis MovementAxis;
    public AspectRatioData[] AspectRatioDataSets;
    public int AspectRatioTypeIndex;

    private Camera _mainCamera;
    /// <summary>
    /// Starts at 0, so the first Awake adjusts for any nonzero camera aspect.
    /// </summary>
    protected float _currentAspectRatio;

    public virtual void Awake()
    {
        _mainCamera = Camera.main;
        float newAspectRatio = _mainCamera.aspect;
        if (_currentAspectRatio != newAspectRatio)
        {
            AdjustPositionsBasedOnAspectRatio(newAspectRatio);
        }
    }

    public virtual void Update()
    {
        // Camera.aspect is width divided by height; comparing it with the stored value limits the
        // adjustment to frames where it changed, such as after a resize or rotation.
        float newAspectRatio = _mainCamera.aspect;
        if (_currentAspectRatio != newAspectRatio)
        {
            AdjustPositionsBasedOnAspectRatio(newAspectRatio);
        }
    }

    /// <summary>
    /// Changes no state and uses the same thresholds as AdjustPositionsBasedOnAspectRatio, each
    /// exclusive. Example: 1.78 (16:9) is not above 1.80 but is above 1.75, giving 2; exactly 1.80
    /// also gives 2; 1.33 (4:3) gives 0.
    /// </summary>
    public int GetAspectRatioTypeIndexFromAspectRatio(float aspectRatio)
    {
        int returnAspectRatioIndex = 0;
        if (aspectRatio > 2.30f)
        {
            //Wider than 19.5:9
            returnAspectRatioIndex = 4;
        }
        else if (aspectRatio > 1.80f)
        {
            //This size is for any screen that is slighter wider than 2:3 or wider than 9:16
            returnAspectRatioIndex = 3;
        }
        else if (aspectRatio > 1.75f)
        {
            //16:9 Aspect Ratio
            returnAspectRatioIndex = 2;
        }
        else if (aspectRatio > 1.4f)
        {
            //3:2 Aspect Ration - This adjusts for the majority of iPads and Android Tablets and Kindle
            returnAspectRatioIndex = 1;
        }
        else
        {
            //4:3 Aspect Ration - This adjusts for the iPad 1-3 and the Galaxy Tab Series
            returnAspectRatioIndex = 0;
        }
        return returnAspectRatioIndex;
    }

    public virtual void AdjustPositionsBasedOnAspectRatio(float aspectRatio)
    {
        // Example: 19.5:9 is about 2.17, which is above 1.80 but not above 2.30, so the index
        // becomes 3.
        if (aspectRatio > 2.30f)
        {
            AspectRatioTypeIndex = 4;
        }
        else if (aspectRatio > 1.80f)
        {
            AspectRatioTypeIndex = 3;
        }
        else if (aspectRatio > 1.75f)
        {
            AspectRatioTypeIndex = 2;
        }
        else if (aspectRatio > 1.4f)
        {
            AspectRatioTypeIndex = 1;
        }
        else
        {
            AspectRatioTypeIndex = 0;
        }

        if (LeftObject != null)
        {
            // The left object gets +NormalDistance and the right object the negated value, so both
            // sit mirrored about the parent's origin while keeping their Y and Z.
            LeftObject.localPosition = new Vector3(AspectRatioDataSets[AspectRatioTypeIndex].NormalDistance, LeftObject.localPosition.y, LeftObject.localPosition.z);
        }
        if (RightObject != null)
        {
            RightObject.localPosition = new Vector3(-AspectRatioDataSets[AspectRatioTypeIndex].NormalDistance, RightObject.localPosition.y, RightObject.localPosition.z);
        }

        // Stored only after the positions are applied, so Update does not repeat the work until
        // the aspect changes again.
        _currentAspectRatio = aspectRatio;
    }

    public Tweener ToggleLeftNameplateSlide(bool slideOut, float time)
    {
        if (LeftObject == null)
        {
            return null;
        }
        // slideOut true tweens to ZoomDistance and false back to NormalDistance. A missing object
        // returns null, so callers must check before chaining tween calls.
        return LeftObject.DOLocalMoveX(slideOut ? GetZoomInDistance() : GetZoomOutDistance(), time).SetEase(Ease.Linear);
    }

    public Tweener ToggleRightNameplateSlide(bool slideOut, float time)
    {
        if (RightObject == null)
        {
            return null;
        }

        return RightObject.DOLocalMoveX(slideOut ? -GetZoomInDistance() : -GetZoomOutDistance(), time).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Both distance getters read the entry for the index chosen at the last adjustment.
    /// </summary>
    public float GetZoomInDistance()
    {
        return AspectRatioDataSets[AspectRatioTypeIndex].ZoomDistance;
    }

    public float GetZoomOutDistance()
    {
        return AspectRatioDataSets[AspectRatioTypeIndex].NormalDistance;
    }
}
