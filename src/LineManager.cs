/*
 * Builds the exercise path twice: each Render method fills Points with a flat shape at
 * DisplayDistance, placed around a height 0.05 below the camera, for LineDrawer, then
 * ProjectOnSphere maps it onto a sphere of radius SphereR around the camera, turned by the stored
 * offsets, into LineDrawerSphere. DisplayShape picks the Render method from the shape dropdown and
 * is called by other scripts after settings change. Update can swap shapes at random on a timer.
 */
using UnityEngine;
using System;

public class LineManager : MonoBehaviour
{
    [Header("Line Manager")]
    Vector3[] Points;
    /// <summary>
    /// Point count of the current shape, set by each Render method (101, 301 or 361); GetLineLength
    /// sums Resolution − 1 segments, so it must match LineDrawerSphere.positionCount.
    /// </summary>
    public int Resolution;
    [Header("GameObjects")]
    public LineRenderer LineDrawer;
    public LineRenderer LineDrawerSphere;
    public GameObject SphereProjection;
    public float SphereR;
    private float userHeightOffset;
    public GameObject FlagEndOfLine;
    /// <summary>
    /// Seconds since the last shape was drawn; DisplayShape resets it to 0 and Update compares it
    /// with TimeBetweenShapeChange.
    /// </summary>
    public float timeSinceLastShapeChange;

    public static LineManager instance;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Seeds the random generator with a constant so SetRandomShape repeats the same shape sequence
    /// each run, and syncs the dropdown to ShapeID first, because DisplayShape reads the shape back
    /// from the dropdown.
    /// </summary>
    void Start()
    {
        //Set Seed for the random shape selection
        UnityEngine.Random.InitState(8);

        SphereProjection.transform.localScale = new Vector3(1, 1, 1) * SphereR;
        LineDrawer.useWorldSpace = false;

        UIManager.instance.DropdownShape.value = Variables.Instance.ShapeID;
        userHeightOffset = Camera.main.transform.position.y - 0.05f;
        DisplayShape();
    }

    void Update()
    {
        userHeightOffset = Camera.main.transform.position.y - 0.05f;

        // While random change is on and the game plays, the timer grows by frame time: with
        // TimeBetweenShapeChange 10, the loading bar shows 0.25 after 2.5 s, and a new shape is
        // drawn at 10 s.
        if(Variables.Instance.RandomShapeChange && GameLoopManager.instance.isPlaying)
        {
            timeSinceLastShapeChange = timeSinceLastShapeChange + Time.deltaTime;

            if(timeSinceLastShapeChange >= Variables.Instance.TimeBetweenShapeChange) // checks if need to swap shape
            {
                SetRandomShape();
            }

            UIManager.instance.LoadingShapeFeedback.value = timeSinceLastShapeChange / Variables.Instance.TimeBetweenShapeChange;
        }
    }


    public void ClearLineRenderer()
    {
        LineDrawerSphere.positionCount = 0;
    }

    public void RenderLineHorizontal()
    {
        Resolution = 101;
        LineDrawer.positionCount = 0;
        Points = new Vector3[Resolution];

        for (int i = 0; i < Resolution; i++)
        {
            // Dividing by Resolution - 1 puts the last point on the right end: with width 2 and
            // 101 points, x goes from -1 to 1.
            Points[i].x = Variables.Instance.LineWidth * (float)i / ((float)Resolution - 1) - Variables.Instance.LineWidth / 2;
            Points[i].y = userHeightOffset;
            Points[i].z = Variables.Instance.DisplayDistance;
        }

        LineDrawer.positionCount = Resolution;
        LineDrawer.loop = false;
        LineDrawer.SetPositions(Points);
        ProjectOnSphere(Points);
    }

    public void RenderLineVertical()
    {
        Resolution = 101;
        LineDrawer.positionCount = 0;
        Points = new Vector3[Resolution];

        for (int i = 0; i < Resolution; i++)
        {
            Points[i].x = 0;
            // Same spacing as the horizontal line but on y: with LineHeight 1 and userHeightOffset
            // 1.5, y runs from 1.0 to 2.0 at x = 0.
            Points[i].y = Variables.Instance.LineHeight * (float)i / ((float)Resolution - 1) - Variables.Instance.LineHeight / 2 + userHeightOffset;
            Points[i].z = Variables.Instance.DisplayDistance;
        }

        LineDrawer.positionCount = Resolution;
        LineDrawer.loop = false;
        LineDrawer.SetPositions(Points);
        ProjectOnSphere(Points);
    }

    public void RenderDiagonalLeft()
    {
        Resolution = 101;
        LineDrawer.positionCount = 0;
        Points = new Vector3[Resolution];

        for (int i = 0; i < Resolution; i++)
        {
            Points[i].x = Variables.Instance.LineWidth * (float)i / ((float)Resolution - 1) - Variables.Instance.LineWidth / 2;
            // Negating the rising ramp makes y fall from LineHeight/2 + offset at the left end to
            // −LineHeight/2 + offset at the right, the reverse slope of RenderDiagonalRight.
            Points[i].y = -(Variables.Instance.LineHeight * (float)i / ((float)Resolution - 1) - Variables.Instance.LineHeight / 2 - userHeightOffset);
            Points[i].z = Variables.Instance.DisplayDistance;
        }

        LineDrawer.positionCount = Resolution;
        LineDrawer.loop = false;
        LineDrawer.SetPositions(Points);
        ProjectOnSphere(Points);
    }

    public void RenderDiagonalRight()
    {
        Resolution = 101;
        LineDrawer.positionCount = 0;
        Points = new Vector3[Resolution];

        for (int i = 0; i < Resolution; i++)
        {
            Points[i].x = Variables.Instance.LineWidth * (float)i / ((float)Resolution - 1) - Variables.Instance.LineWidth / 2;
            Points[i].y = Variables.Instance.LineHeight * (float)i / ((float)Resolution - 1) - Variables.Instance.LineHeight / 2 + userHeightOffset;
            Points[i].z = Variables.Instance.DisplayDistance;
        }

        LineDrawer.positionCount = Resolution;
        LineDrawer.loop = false;
        LineDrawer.SetPositions(Points);
        ProjectOnSphere(Points);
    }

    public void RenderEllipse()
    {
        Resolution = 101;
        LineDrawer.positionCount = 0;


        float step = 0.01f, t = 0;

        Points = new Vector3[Resolution];

        for (int i = 0; i < Resolution; i++)
        {
            // t is advanced before use, so the points run from 2π·0.01 to 2π·1.01 radians, one
            // step beyond a full turn. Only this shape also adds the object's x and y position.
            t += (Mathf.PI * 2) * step;
            Points[i].x = Variables.Instance.LineWidth / 2 * Mathf.Cos(t) + gameObject.transform.position.x;
            Points[i].y = Variables.Instance.LineHeight / 2 * Mathf.Sin(t) + gameObject.transform.position.y + userHeightOffset;
            Points[i].z = Variables.Instance.DisplayDistance;
        }

        LineDrawer.positionCount = Resolution;
        LineDrawer.loop = false;
        LineDrawer.SetPositions(Points);
        ProjectOnSphere(Points);
    }

    public void RenderSin()
    {
        Resolution = 301;
        LineDrawer.positionCount = 0;
        Points = new Vector3[Resolution];

        for (int i = 0; i < Resolution; i++)
        {
            Points[i].x = Variables.Instance.LineWidth * (float)i / ((float)Resolution - 1) - Variables.Instance.LineWidth / 2;
            // u = i/(Resolution−1) runs from 0 to 1, so SinFreq counts the full waves across the
            // width: with SinFreq 2, y peaks LineHeight/2 above the centre twice.
            Points[i].y = Mathf.Sin((float)i / ((float)Resolution - 1) * 2 * Mathf.PI * Variables.Instance.SinFreq) * Variables.Instance.LineHeight / 2 + userHeightOffset;
            Points[i].z = Variables.Instance.DisplayDistance;
        }

        LineDrawer.positionCount = Resolution;
        LineDrawer.loop = false;
        LineDrawer.SetPositions(Points);
        ProjectOnSphere(Points);
    }



    public void RenderHLemniscate()
    {
        Resolution = 361;
        LineDrawer.positionCount = 0;
        Points = new Vector3[Resolution];

        for (int i = 0; i < Resolution; i++)
        {
            // i is an angle in degrees, 0 to 360 inclusive, so the first and last points coincide.
            // The divisor equals 1 + cos²t: at t = 90° it is 1, so x reaches LineWidth/2, and at t
            // = 0 the point sits at the centre.
            float t = Mathf.Deg2Rad * i;
            Points[i].x = Variables.Instance.LineWidth / 2 * (Mathf.Sin(t) / (1 + (Mathf.Cos(2 * t) + 1) / 2));
            Points[i].y = Variables.Instance.LineHeight * Mathf.Sqrt(2) * (Mathf.Sin(t) * Mathf.Cos(t) / (1 + (Mathf.Cos(2 * t) + 1) / 2)) + userHeightOffset;
            Points[i].z = Variables.Instance.DisplayDistance;
        }

        LineDrawer.positionCount = Resolution;
        LineDrawer.loop = true;
        LineDrawer.SetPositions(Points);
        ProjectOnSphere(Points);
    }

    public void RenderVLemniscate()
    {
        Resolution = 361;
        LineDrawer.positionCount = 0;
        Points = new Vector3[Resolution];

        for (int i = 0; i < Resolution; i++)
        {
            float t = Mathf.Deg2Rad * i;
            Points[i].x = Variables.Instance.LineWidth * Mathf.Sqrt(2) * (Mathf.Sin(t) * Mathf.Cos(t) / (1 + (Mathf.Cos(2 * t) + 1) / 2));
            Points[i].y = Variables.Instance.LineHeight / 2 * (Mathf.Sin(t) / (1 + (Mathf.Cos(2 * t) + 1) / 2)) + userHeightOffset;
            Points[i].z = Variables.Instance.DisplayDistance;
        }

        LineDrawer.positionCount = Resolution;
        LineDrawer.loop = true;
        LineDrawer.SetPositions(Points);
        ProjectOnSphere(Points);
    }



    /// <summary>
    /// Sums segments of the projected line, not the flat one, so the length grows with SphereR.
    /// </summary>
    public float GetLineLength()
    {
        float LineLength = 0;
        for (int i = 0; i < Resolution - 1; i++)
        {
            LineLength = LineLength + Vector3.Distance(LineDrawerSphere.GetPosition(i), LineDrawerSphere.GetPosition(i + 1));
        }

        return LineLength;
    }

    public void ProjectOnSphere(Vector3[] LineOnPlane)
    {
        Vector3[] Points = new Vector3[LineOnPlane.Length];

        for (int i = 0; i < LineOnPlane.Length; i++)
        {
            // Each point becomes a camera-relative direction scaled to SphereR, turned by
            // HorizontalOffset degrees about world up, then by VerticalOffset degrees about the
            // right axis already turned by that heading, so the tilt follows the new heading.
            Vector3 vect = (LineOnPlane[i] - Camera.main.transform.position).normalized * SphereR;
            vect = RotatePointAroundAxis(vect, Vector3.zero, Vector3.up, Variables.Instance.HorizontalOffset);
            vect = RotatePointAroundAxis(vect, Vector3.zero, RotatePointAroundAxis(Vector3.right, Vector3.zero, Vector3.up, Variables.Instance.HorizontalOffset), Variables.Instance.VerticalOffset);

            Points[i] = Camera.main.transform.position + vect;
        }

        LineDrawerSphere.positionCount = LineOnPlane.Length;
        LineDrawerSphere.SetPositions(Points);
    }

    public Vector3 RotatePointAroundAxis(Vector3 point, Vector3 pivot, Vector3 axis, float angle)
    {
        // Quaternion.AngleAxis takes degrees, so an angle of 90 about up turns (0,0,1) into
        // (1,0,0).
        return pivot + (Quaternion.AngleAxis(angle, axis) * (point - pivot));
    }

    public void DisplayShape()
    {
        // ShapeChanged is raised only when the dropdown differs from the stored ShapeID; the ID is
        // then copied from the dropdown, which therefore decides the shape.
        if(Variables.Instance.ShapeID != UIManager.instance.DropdownShape.value)
        {
            GameLoopManager.instance.ShapeChanged = true;
        }

        Variables.Instance.ShapeID = UIManager.instance.DropdownShape.value; 
        
        UIManager.instance.UpdateUIWithShape();
        if (Variables.Instance.ShapeID == 0) instance.RenderLineHorizontal();
        else if(Variables.Instance.ShapeID == 1) instance.RenderLineVertical();
        else if(Variables.Instance.ShapeID == 2) instance.RenderDiagonalLeft();
        else if(Variables.Instance.ShapeID == 3) instance.RenderDiagonalRight();
        else if(Variables.Instance.ShapeID == 4) instance.RenderSin();
        else if(Variables.Instance.ShapeID == 5) instance.RenderEllipse();
        else if(Variables.Instance.ShapeID == 6) instance.RenderHLemniscate();
        else if(Variables.Instance.ShapeID == 7) instance.RenderVLemniscate();
        
        // Shapes 5 and up (ellipse and both lemniscates) show FlagEndOfLine at the first projected
        // point.
        if (Variables.Instance.ShapeID >= 5)
        {
            FlagEndOfLine.SetActive(true);
            FlagEndOfLine.transform.position = LineDrawerSphere.GetPosition(0);
        }
        else
        {
            FlagEndOfLine.SetActive(false);
        }


        timeSinceLastShapeChange = 0.0f;
        UIManager.instance.RefreshContinuous(UIManager.instance.EnableLoopToggle.isOn);
    }

    public void SetRandomShape()
    {
        // Random.Range with int arguments excludes the upper bound, giving 0 to Count − 1; a draw
        // equal to the current shape is retried by calling again.
        int newShapeID = UnityEngine.Random.Range(0, UIManager.instance.DropdownShape.options.Count);
        if(Variables.Instance.ShapeID == newShapeID)
        {
            SetRandomShape();
        }
        else
        {
            UIManager.instance.DropdownShape.value = newShapeID;
            DisplayShape();
            timeSinceLastShapeChange = 0.0f;
        }
    }



}
