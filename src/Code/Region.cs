/*
 * Stores a 2D polygon and tests whether points fall inside it. A closed region's list ends with a
 * copy of its first point, which Add and the Ciled setter keep in place. With a Parent set,
 * UpdateTransform fills a second list with the points moved by the parent, and Inside tests that
 * list instead. UpdateTransform must therefore run again after the points or the parent change.
 */
using System.Collections.Generic;
using UnityEngine;

public class Region
{
    bool mCicled;
    List<Vector2> mPoints = new List<Vector2>();
    List<Vector2> mTransformedPoints = new List<Vector2>();
    Transform mParent;
    bool mWalkable = true;

    public Region() { }

    public Region(bool cicled)
    {
        this.mCicled = cicled;
    }

    public Region(bool cicled, Transform parent)
    {
        this.mCicled = cicled;
        this.mParent = parent;
    }

    public Transform Parent
    {
        get { return this.mParent; }
        set { this.mParent = value; }
    }

    public bool Ciled
    {
        get { return this.mCicled; }
        set {
            if (this.mCicled == value)
                return;

            // Opening drops the trailing copy of the first point and closing appends one; with two
            // or fewer points, neither happens.
            if (this.mCicled && !value && this.Points.Count > 2)
                this.Points.RemoveAt(this.Points.Count - 1);

            if (!this.mCicled && value && this.Points.Count > 2)
                this.Points.Add(this.Points[0]);

            this.mCicled = value;
        }
    }

    public List<Vector2> Points
    {
        get { return this.mPoints; }
    }

    public List<Vector2> TransformedPoints
    {
        get { return this.mTransformedPoints; }
    }

    public void UpdateTransform()
    {
        if (this.mParent != null)
        {
            this.mTransformedPoints.Clear();
            this.mTransformedPoints.AddRange(this.mPoints);

            // This uses the parent's world position but its local rotation and scale. Points are
            // read with z = 0, and z is dropped afterwards.
            Matrix4x4 matrix = Matrix4x4.TRS(this.mParent.position, this.mParent.localRotation, this.mParent.localScale);

            for (int i = 0; i < this.mTransformedPoints.Count; i++)
            {
                Vector3 ve = this.mTransformedPoints[i];
                ve = matrix.MultiplyPoint(ve);
                this.mTransformedPoints[i] = ve;
            }
        }
    }

    public void Add(Vector2 point)
    {
        // On an empty closed region the point is added twice, here and below, which creates the
        // closing copy. Later points go in before that copy: Add(A), Add(B), Add(C) gives A A,
        // then A B A, then A B C A.
        if (this.mCicled) {
            if (this.Points.Count >= 2)
            {
                this.mPoints.Insert(mPoints.Count - 1, point);
                return;
            }
            else
                this.mPoints.Add(point);
        }
        this.mPoints.Add(point);
    }

    public bool Walkable
    {
        get { return this.mWalkable; }
        set { this.mWalkable = value; }
    }

    public bool Inside(float x, float y)
    {
        return this.Inside(new Vector2(x, y));
    }

    public bool Inside(Vector2 point)
    {
        
        if (this.Points.Count < 3)
            return false;

        if (this.mParent != null)
            return InsideTrianleAlgorithm(ref this.mTransformedPoints, point);
        else {
            return InsideTrianleAlgorithm(ref this.mPoints, point);
        }
    }

    public bool InsideTrianleAlgorithm(ref List<Vector2> points, Vector2 point)
    {
        // Coordinates are truncated to int, so (1.9, 1.2) is tested as (1, 1).
        int x = (int)point.x;
        int y = (int)point.y;
        int c = points.Count;

        int i;
        int j;
        int k;
        int count;
        int areaTriangle;
        int areaTriangle1;
        int areaTriangle2;
        int areaTriangle3;

        bool result = false;
        // For each vertex i, this walks the fan of triangles (i, j, j+1) around the polygon. The
        // point counts as inside only if every vertex's fan has a triangle containing it, and an
        // empty list gives false.
        for (count = c, i = 0; i < count; i++)
        {
            result = false;
            j = (i < count - 1) ? (i + 1) : 0;
            while (!result)
            {
                k = (j + 1);
                if (k >= count)
                {
                    k = 0;
                }
                if (k == ((i < count - 1) ? (i + 1) : 0))
                {
                    break;
                }
                areaTriangle = Mathf.Abs((int)points[j].x * ((int)points[k].y - (int)points[i].y) + (int)points[k].x * ((int)points[i].y - (int)points[j].y) + (int)points[i].x * ((int)points[j].y - (int)points[k].y));
                areaTriangle1 = Mathf.Abs((int)points[j].x * ((int)points[k].y - y) + (int)points[k].x * (y - (int)points[j].y) + x * ((int)points[j].y - (int)points[k].y));
                areaTriangle2 = Mathf.Abs((int)points[i].x * ((int)points[k].y - y) + (int)points[k].x * (y - (int)points[i].y) + x * ((int)points[i].y - (int)points[k].y));
                areaTriangle3 = Mathf.Abs((int)points[j].x * ((int)points[i].y - y) + (int)points[i].x * (y - (int)points[j].y) + x * ((int)points[j].y - (int)points[i].y));
                // For triangle (0,0), (4,0), (0,4) and point (1,1), the doubled areas 8 + 4 + 4
                // add up to the whole 16, so the point is inside; points on an edge also pass.
                if (areaTriangle == areaTriangle2 + areaTriangle3 + areaTriangle1)
                {
                    result = true;
                    break;
                }
                j++;
                if (j >= count)
                {
                    j = 0;
                }
            }
            if (!result)
            {
                break;
            }
        }
        return result;
    }
}
