/*
 * Draws a curved, animated dashed arrow from this object to a target point under the pointer.
 * UpdateArrow advances a phase, casts a ray from the main camera through the input position and
 * sets target. Setting target rebuilds a three-point spline, places and aims the arrow head, turns
 * this transform toward the target and lays the dashes out along the curve. Dashes come from a
 * pool that Start fills with 12 and that grows on demand. The dash and head lengths used for
 * layout are measured in Start, so they are zero until it has run. SetArrowColor retextures the
 * head, the marker and every dash.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;

namespace Evo.PlaySpace
{
    public class EvoArrow : EvoBehavior
    {
        /// <summary>
        /// Gap between dashes; each dash occupies dashLength + dashOffset along the line.
        /// </summary>
        public float dashOffset = 0.5f;
        /// <summary>
        /// dashPool holds inactive dashes ready for reuse; dashes holds the visible ones, with
        /// index 0 placed at the far end of the line nearest the head.
        /// </summary>
        Stack<GameObject> dashPool = new Stack<GameObject>();
        List<Transform> dashes = new List<Transform>();
        public float dashMoveSpeed = 1;
        public float curveHeight = 0.66f;

        public Transform arrowHead;
        public Transform dashPrefab;
        float _yPaddingForTargetMarker = 0.1f;
        public Transform targetMarker;
        public float targetSpinSpeed = 1;

        public enum ArrowColor { green, red, tan };
        public Texture2D arrowGreen, arrowRed, arrowTan;

        //private variables
        private Vector3 _target;
        /// <summary>
        /// Phase of the flow animation, kept between 0 and 1 and measured in fractions of one dash
        /// spacing.
        /// </summary>
        float animOffset;
        float dashLength;
        float arrowHeadLength;
        Renderer firstDashRenderer, lastDashRenderer;
        Spline spline;

        Camera _mainCamera;
        Transform _cameraTransform;
        Transform _arrowTransform;

        ArrowColor currentColor;

        public Vector3 target
        {
            get
            {
                return _target;
            }

            set
            {
                _target = value;
                CalculateNewTarget();
            }
        }

        void Awake()
        {
            _mainCamera = Camera.main;
            _cameraTransform = _mainCamera.transform;
            _arrowTransform = transform;
        }

        void Start()
        {
            //initialize dashes
            for (int i = 0; i < 12; i++)
            {
                AddDash();
            }
            // All dashes come from the same prefab, so the world-space width of one pooled dash
            // serves as the dash length for every dash.
            dashLength = dashPool.Peek().GetComponent<Renderer>().bounds.size.x;
            arrowHeadLength = arrowHead.GetComponent<Renderer>().bounds.size.x;
        }

        void AddDash()
        {
            // New dashes are parented to this transform, textured with the current colour and made
            // fully transparent before they are pooled.
            GameObject dash = Instantiate(dashPrefab).gameObject;
            dash.transform.parent = transform;
            dash.SetActive(false);
            dash.transform.position = transform.position;
            dash.GetComponent<Renderer>().material.mainTexture = GetArrowTexture();
            Color col = dash.GetComponent<Renderer>().material.color;
            dash.GetComponent<Renderer>().material.color = new Color(col.r, col.g, col.b, 0);
            dash.SetActive(false);
            dashPool.Push(dash);
        }

        void UpdateDashCount(int numDashes)
        {
            // Records whether the count will change before the list is edited, so the end
            // renderers are re-cached and opacity reset only when the set of dashes changed.
            bool doUpdate = dashes.Count != numDashes;

            if (dashes.Count < numDashes)
            {
                // The gap is taken before the loop, so the whole gap is added in this call.
                int numToAdd = numDashes - dashes.Count;
                for (int i = 0; i < numToAdd; i++)
                {
                    if (dashPool.Count < 1)
                    {
                        AddDash();
                    }
                    GameObject dash = dashPool.Pop();
                    dash.SetActive(true);
                    dashes.Add(dash.GetComponent<Transform>());
                }
            }
            else if (dashes.Count > numDashes)
            {
                int numToRemove = dashes.Count - numDashes;
                for (int i = 0; i < numToRemove; i++)
                {
                    // Keeps at least one dash in the list so that dashes[0] stays valid below.
                    if (dashes.Count > 1)
                    {
                        dashPool.Push(dashes[dashes.Count - 1].gameObject);
                        dashPool.Peek().SetActive(false);
                        dashes.RemoveAt(dashes.Count - 1);
                    }
                }
            }
            if (doUpdate)
            {
                firstDashRenderer = dashes[0].GetComponent<Renderer>();
                lastDashRenderer = dashes[dashes.Count - 1].GetComponent<Renderer>();
                for (int i = 0; i < dashes.Count; i++)
                {
                    // Every dash is reset to full opacity; CalculateDashes then fades the two
                    // ends.
                    SetDashTransparency(dashes[i].GetComponent<Renderer>(), 1);
                }
            }
        }

        void CalculateDashes(float dashedLineLength)
        {
            // Example: a length of 5.2 with dashLength 0.5 and dashOffset 0.5 gives ceil(5.2 / 1)
            // = 6 dashes. The minimum of 1 covers lengths of zero or below, which occur when the
            // target is closer than the head length.
            int numDashes = Mathf.CeilToInt(dashedLineLength / (dashLength + dashOffset));
            numDashes = Mathf.Max(numDashes, 1);
            UpdateDashCount(numDashes);

            Vector3 endPos = new Vector3(dashedLineLength, 0, 0);
            for (int i = 0; i < dashes.Count; i++)
            {
                // Dash i goes at endPos.x minus i spacings on the local X axis, which points
                // toward the target. AnimateDash then shifts it forward by the current phase.
                dashes[i].localPosition = new Vector3(endPos.x - i * (dashLength + dashOffset), endPos.y, endPos.z);
                AnimateDash(i);
                Vector3 lookAt;
                // The straight-line position is mapped onto the curved spline. Facing a slightly
                // later spline point and turning 90 degrees about Y orients each dash by the
                // curve's direction, as is done for the arrow head.
                dashes[i].position = WorldToSpline(dashes[i].position, out lookAt);
                dashes[i].LookAt(lookAt);
                dashes[i].Rotate(0, 90, 0);
            }

            // The two end dashes fade in opposite directions with the phase. Example: animOffset
            // 0.25 gives the first dash alpha 0.75 and the last 0.25.
            SetDashTransparency(firstDashRenderer, 1 - animOffset);
            SetDashTransparency(lastDashRenderer, animOffset);

            // The head faces the spline point at parameter 0.9, on the same scale as the distance
            // ratio in WorldToSpline, so it follows the curve's final stretch.
            Vector3 lookAtPoint = spline.getPointOnPath(0.9f);
            arrowHead.LookAt(lookAtPoint);
            arrowHead.Rotate(0, 90, 0);
        }

        void AnimateDash(int index)
        {
            // The shift is the phase times one spacing; at a phase of 1 a dash would reach the
            // next slot, which is where UpdateArrow wraps the phase and calls DashReset.
            dashes[index].localPosition = dashes[index].localPosition + new Vector3(animOffset * (dashLength + dashOffset), 0, 0);
        }

        void SetDashTransparency(Renderer dashRenderer, float alpha)
        {
            dashRenderer.material.color = new Color(dashRenderer.material.color.r, dashRenderer.material.color.g, dashRenderer.material.color.b, alpha);

        }

        /// <summary>
        /// Called by UpdateArrow when the phase wraps; it moves the last dash to the front of the
        /// list and re-caches the end renderers.
        /// </summary>
        void DashReset()
        {
            //stop the first and last dash from fading as they switch places
            SetDashTransparency(firstDashRenderer, 1);
            SetDashTransparency(lastDashRenderer, 1);
            Transform last = dashes[dashes.Count - 1];
            dashes.RemoveAt(dashes.Count - 1);
            dashes.Insert(0, last);
            firstDashRenderer = dashes[0].GetComponent<Renderer>();
            lastDashRenderer = dashes[dashes.Count - 1].GetComponent<Renderer>();
        }

        void CalculateNewTarget()
        {
            // The magnitude is the straight-line distance to the target, including any height
            // difference.
            Vector3 delta = target - transform.position;
            float mag = delta.magnitude;

            CreateArrowSpline();
            arrowHead.position = target;
            // Atan2(x, z) gives the yaw from +Z toward +X; for example, delta (1, 0, 1) gives 45
            // degrees. The extra -90 degree turn makes local X point horizontally at the target,
            // the axis the dashes are laid out on.
            float rad = Mathf.Atan2(delta.x, delta.z);
            float deg = rad * Mathf.Rad2Deg;
            Quaternion rot = Quaternion.AngleAxis(deg, Vector3.up);
            transform.rotation = rot;
            transform.Rotate(0, -90, 0);

            // The dashed part leaves room for the head and half a dash. Example: distance 4, head
            // 0.5 and dash 0.4 give 3.3.
            CalculateDashes(mag - arrowHeadLength - dashLength / 2);
        }

        void CreateArrowSpline()
        {
            // The middle control point sits halfway to the target, raised by curveHeight, so the
            // path arches upward. The spline is rebuilt every time target is set.
            Vector3 delta = (target - transform.position) * 0.5f;
            delta.y += curveHeight;
            Vector3[] splinePoints = new Vector3[] { transform.position, delta + transform.position, target };
            spline = new Spline(splinePoints, false, false);
            spline.buildPath();
        }

        public void UpdateArrow(Vector3 inputPos)
        {
            // The phase advances by dashMoveSpeed per second. Subtracting 1 keeps the remainder,
            // so 0.98 plus a 0.05 step becomes 0.03 rather than 0.
            animOffset += Time.deltaTime * dashMoveSpeed;
            if (animOffset > 1)
            {
                animOffset--;
                DashReset();
            }

            // Y-coordinate difference between target marker and camera
            float depth = (_cameraTransform.position - transform.position).y - 2.5f;

            // The depth value is used as a distance along this ray. Example: with the camera 10
            // units above this object, the point is taken 7.5 units from the camera.
            Ray ray = _mainCamera.ScreenPointToRay(inputPos);
            //input is converted to a world point on an appropriate plane
            target = ray.GetPoint(depth);

            //Update target marker
            targetMarker.position = target + new Vector3(0, -_yPaddingForTargetMarker, 0);
            // Multiplying by Rad2Deg means targetSpinSpeed is effectively in radians per second.
            targetMarker.Rotate(Vector3.up * Time.deltaTime * targetSpinSpeed * Mathf.Rad2Deg);
        }

        public void EnableTargetMarker()
        {
            targetMarker.gameObject.SetActive(true);
        }

        public void DisableTargetMarker()
        {
            targetMarker.gameObject.SetActive(false);
        }

        Texture2D GetArrowTexture()
        {
            Texture2D tex = null;
            switch (currentColor)
            {
                case ArrowColor.green:
                    tex = arrowGreen;
                    break;
                case ArrowColor.red:
                    tex = arrowRed;
                    break;
                case ArrowColor.tan:
                    tex = arrowTan;
                    break;
                default:
                    break;
            }
            return tex;
        }

        public ArrowColor GetArrowColor
        {
            get
            {
                return currentColor;
            }
        }

        /// <summary>
        /// The new texture is applied to pooled dashes as well, so dashes taken from the pool later
        /// match. Dashes created afterwards by AddDash also use the current colour.
        /// </summary>
        public void SetArrowColor(ArrowColor color)
        {
            currentColor = color;
            Texture2D tex = GetArrowTexture();
            arrowHead.GetComponent<Renderer>().material.mainTexture = tex;
            targetMarker.GetComponent<Renderer>().material.mainTexture = tex;
            for (int i = 0; i < dashes.Count; i++)
            {
                dashes[i].GetComponent<Renderer>().material.mainTexture = GetArrowTexture();
            }
            GameObject[] pooledDashes = dashPool.ToArray();
            for (int i = 0; i < pooledDashes.Length; i++)
            {
                pooledDashes[i].GetComponent<Renderer>().material.mainTexture = GetArrowTexture();
            }
        }

        /// <summary>
        /// Maps a point by its straight distance from this object divided by the straight distance
        /// to the target. Example: 2 out of 4 gives parameter 0.5, and the look-at point is taken
        /// 0.01 further along.
        /// </summary>
        private Vector3 WorldToSpline(Vector3 worldPos, out Vector3 lookAtPoint)
        {
            float len = (target - transform.position).magnitude;
            float distance = (worldPos - transform.position).magnitude;
            Vector3 pointOnPath = spline.getPointOnPath(distance / len);
            lookAtPoint = spline.getPointOnPath(distance / len + 0.01f);

            return pointOnPath;
        }
    }
}
