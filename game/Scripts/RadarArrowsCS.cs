/*
 * Draws arrows toward live Hunter agents within indicationMaxDist of the player. Start caches the
 * camera's centre, aspect slope and half arrow size, and enables drawing only if both camera and
 * arrow texture exist. On each repaint, a point offset from each nearby hunter is projected into
 * the viewport. If that point is off screen or behind the camera, the arrow is pinned to the
 * screen edge in its direction; otherwise it may hover beside the target. Arrows fade as distance
 * nears the maximum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RadarArrowsCS : MonoBehaviour
{
    public Texture arrow;

    /// <summary>
    /// Used only for points behind the camera: they must lie outside a centred band of this width
    /// on both viewport axes.
    /// </summary>
    public float blindSpot;

    public bool slantArrows;

    public float size = 30f;

    public bool hoverOnScreen = true;

    public float distanceAbove = 1f;

    /// <summary>
    /// In degrees; 180 is subtracted before it becomes a direction in the camera's right/up plane,
    /// and distanceAbove scales that offset in world units.
    /// </summary>
    public float hoverAngle = 270f;

    public float indicationMaxDist = 20f;

    private float DegToRad = 0.0174533f;

    private float RadToDeg = 57.29578f;

    private float xCenter;

    private float yCenter;

    private float halfSize;

    /// <summary>
    /// Height over width, the slope of the screen diagonal; ProjectToEdge compares against it to
    /// choose top/bottom or left/right edges.
    /// </summary>
    private float screenSlope;

    /// <summary>
    /// False by default, so OnGUI draws nothing until Start succeeds.
    /// </summary>
    private bool errorless;

    private Camera cam;

    public RadarArrowsCS()
    {
    }

    private void Start()
    {
        Camera mainCamera = null;
        mainCamera = StageManager.instance.playerCameras.mainCamera;
        if (mainCamera == null)
        {
            Debug.Log("RadarArrows must be attach to a camera.");
            this.errorless = false;
        }
        else
        {
            this.cam = mainCamera;
            this.xCenter = (float)this.cam.pixelWidth / 2f;
            this.yCenter = (float)this.cam.pixelHeight / 2f;
            this.screenSlope = (float)this.cam.pixelHeight / (float)this.cam.pixelWidth;
            this.halfSize = this.size / 2f;
            if (!(this.arrow != null))
            {
                Debug.Log("Please attach an arrow texture to the RadarArrow script.");
                this.errorless = false;
            }
            else
            {
                this.errorless = true;
            }
        }
    }

    private void OnGUI()
    {
        // OnGUI runs for several event types per frame, so drawing happens only in the Repaint
        // pass.
        if (!Event.current.type.Equals(EventType.Repaint) || !this.errorless)
        {
            return;
        }
        if (GameUI.instance.currentWindow != null && GameUI.instance.currentWindow.pauseGame)
        {
            return;
        }
        IList<Agent> allAgents = Agent.GetAllAgents(Agent.AgentType.Hunter);
        for (int i = 0; i < allAgents.Count; i++)
        {
            Agent item = allAgents[i];
            if (item.on && item.gameObject.activeSelf && !item.IsDead)
            {
                // Alpha later is 1 minus distance over the maximum: 15 of 20 gives 0.25, and
                // targets at exactly the maximum are fully transparent.
                float single = Vector3.Distance(Stage.instance.playerAgent.transform.position, item.transform.position);
                if (single <= this.indicationMaxDist)
                {
                    GameObject gameObject = item.gameObject;
                    float single1 = this.hoverAngle - 180f;
                    float single2 = 0f;
                    float single3 = 0f;
                    PlayerGameCameras.FastSinCos(single1 * this.DegToRad, out single2, out single3);
                    Vector3 right = (this.cam.transform.right * single3) + (this.cam.transform.up * single2);
                    Vector3 vector3 = gameObject.transform.position + (right * this.distanceAbove);
                    Vector3 vector31 = this.cam.WorldToViewportPoint(vector3);
                    if (vector31.z < 0f)
                    {
                        vector31.x *= -1f;
                        vector31.y *= -1f;
                    }
                    // A point in front of the camera always passes; one behind it passes only
                    // outside the blind spot band. A z of exactly 0 never passes.
                    if (vector31.z > 0f || vector31.z < 0f && (vector31.x > 0.5f + this.blindSpot / 2f || vector31.x < 0.5f - this.blindSpot / 2f) && (vector31.y < 0.5f - this.blindSpot / 2f || vector31.y > 0.5f + this.blindSpot / 2f))
                    {
                        float single4 = vector31.x * (float)this.cam.pixelWidth;
                        // Viewport y grows upward but GUI y grows downward, so it is flipped into
                        // GUI pixels.
                        float single5 = (float)this.cam.pixelHeight - (vector31.y * (float)this.cam.pixelHeight);
                        // Behind the camera or outside the pixel rectangle gives an edge arrow;
                        // otherwise the target is visible and only a hover arrow may be drawn.
                        if (vector31.z < 0f || single5 < 0f || single5 > (float)this.cam.pixelHeight || single4 < 0f || single4 > (float)this.cam.pixelWidth)
                        {
                            float single6 = this.CalculateAngle((float)this.cam.pixelWidth / 2f, (float)this.cam.pixelHeight / 2f, single4, single5);
                            Vector2 vector2 = this.ProjectToEdge(single4, single5);
                            if (this.slantArrows)
                            {
                                // The rotation is applied around the arrow centre and undone after
                                // drawing, so the next arrow starts unrotated.
                                GUIUtility.RotateAroundPivot(single6, vector2);
                            }
                            Graphics.DrawTexture(new Rect(vector2.x - this.halfSize, vector2.y - this.halfSize, this.size, this.size), this.arrow, new Rect(0f, 0f, 1f, 1f), 0, 0, 0, 0, new Color(0.5f, 0.5f, 0.5f, 1f - single / this.indicationMaxDist));
                            if (this.slantArrows)
                            {
                                GUIUtility.RotateAroundPivot(-single6, vector2);
                            }
                        }
                        else if (this.hoverOnScreen)
                        {
                            // The hover arrow sits beside the target's screen point, offset by the
                            // same sine and cosine outputs scaled by the arrow size.
                            float single7 = single2 * this.size;
                            float single8 = single3 * this.size;
                            if (this.slantArrows)
                            {
                                GUIUtility.RotateAroundPivot(-single1 + 180f, new Vector2(single4 + single8, single5 - single7));
                            }
                            Graphics.DrawTexture(new Rect(single4 + single8, single5 - single7 - this.halfSize, this.size, this.size), this.arrow, new Rect(0f, 0f, 1f, 1f), 0, 0, 0, 0, new Color(0.5f, 0.5f, 0.5f, 1f - single / this.indicationMaxDist));
                            if (this.slantArrows)
                            {
                                GUIUtility.RotateAroundPivot(single1 - 180f, new Vector2(single4 + single8, single5 - single7));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Angle in degrees from the first point to the second, from atan of dy/dx, with 180 added when
    /// dx is negative to cover the left half. For example, dx -10 and dy 0 gives 180. A dx of 0
    /// gives ±90, or NaN when dy is also 0.
    /// </summary>
    private float CalculateAngle(float x1, float y1, float x2, float y2)
    {
        float single = x2 - x1;
        float single1 = y2 - y1;
        float single2 = Mathf.Atan(single1 / single);
        float single3 = single2 * this.RadToDeg;
        if (single < 0f)
        {
            single3 += 180f;
        }
        return single3;
    }

    /// <summary>
    /// Slides the point along the line from the screen centre until the arrow touches an edge,
    /// inset by halfSize. For example, on a 1920x1080 screen with size 30, the offset (100, 500)
    /// has slope 5, above 0.5625, and y is positive, so y becomes 1065. The scale (540-15)/500 =
    /// 1.05 then gives x = 960+105 = 1065.
    /// </summary>
    private Vector2 ProjectToEdge(float x2, float y2)
    {
        float x = x2 - (float)this.cam.pixelWidth / 2f;
        float y = y2 - (float)this.cam.pixelHeight / 2f;
        float single = y / x;
        Vector2 vector2 = Vector2.zero;
        if (single > this.screenSlope || single < -this.screenSlope)
        {
            float single1 = (this.yCenter - this.halfSize) / y;
            if (y < 0f)
            {
                vector2.y = this.halfSize;
                // The scale came out negative because y was, so it is negated to keep x on the
                // target's side of centre.
                single1 *= -1f;
            }
            else
            {
                vector2.y = (float)this.cam.pixelHeight - this.halfSize;
            }
            vector2.x = this.xCenter + (x * single1);
        }
        else
        {
            float single2 = (this.xCenter - this.halfSize) / x;
            if (x < 0f)
            {
                vector2.x = this.halfSize;
                // Same sign correction for the left edge, keeping y on the target's side of
                // centre.
                single2 *= -1f;
            }
            else
            {
                vector2.x = (float)this.cam.pixelWidth - this.halfSize;
            }
            vector2.y = this.yCenter + (y * single2);
        }
        return vector2;
    }
}
