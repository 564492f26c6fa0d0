/*
 * Fits a smooth curve through a list of 3D points by solving for a derivative at each point and
 * turning each pair of neighbouring points into a Cubic segment. Compile builds an open spline
 * with natural ends, and CompileClosed builds a loop that also joins the last point back to the
 * first. Each Cubic runs on its own parameter from 0 to 1 and measures its approximate length when
 * built. Eval and the length getters take a segment index, while Tangent takes one parameter
 * spanning the whole spline.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// One segment a + b·u + c·u² + d·u³, where a is the start point and b the start derivative when
/// NaturalCubicSpline builds it.
/// </summary>
public class Cubic
{
    private Vector3 a;
    private Vector3 b;
    private Vector3 c;
    private Vector3 d;
    /// <summary>
    /// Only the constructor reads this, so a change affects only Cubics built afterwards.
    /// </summary>
    public static float Granularity = 16;

    private float mLength = 1.0f;
    private float mNormLenth = 1.0f;

    public Cubic(Vector3 ca, Vector3 cb, Vector3 cc, Vector3 cd)
    {
        a = ca;
        b = cb;
        c = cc;
        d = cd;

        mLength = 0.0f;

        // Length sums Granularity straight chords between samples u = 0, 0.0625, ... 1. NormLength
        // adds each chord's reciprocal onto its initial 1, so zero-length chords, as in the
        // constant cubic made for repeated points, make it infinite.
        for (int step = 0; step < Granularity; step++)
        {
            float t = step / Granularity;
            mLength += Vector3.Magnitude(Eval(t + (1f / Granularity)) - Eval(t));
            mNormLenth += 1f / Vector3.Magnitude(Eval(t + (1f / Granularity)) - Eval(t));
        }
    }

    public float Length
    {
        get { return this.mLength; }
    }
    public float NormLength
    {
        get { return this.mNormLenth; }
    }

    public Vector3 Eval(float u)
    {
        return (((this.d * u) + this.c) * u + this.b) * u + this.a;
    }

    public Vector3 Tangent(float u)
    {
        // Derivative of Eval with respect to u, not normalised.
        return ((3 * this.d * u) + (2 * this.c)) * u + this.b;
    }
}

public class NaturalCubicSpline
{
    List<Cubic> mCubics = new List<Cubic>();

    public NaturalCubicSpline(ref List<Vector3> inPoints, bool closed)
    {
        this.mCubics.Clear();
        if (closed)
            CompileClosed(ref inPoints);
        else
            Compile(ref inPoints);
    }

    /// <summary>
    /// Solves 2D0 + D1 = 3(p1 − p0), D(i−1) + 4Di + D(i+1) = 3(p(i+1) − p(i−1)), and D(n−1) + 2Dn =
    /// 3(pn − p(n−1)) for the derivatives D by forward elimination and back substitution. It needs
    /// at least two points and adds Count − 1 cubics.
    /// </summary>
    void Compile(ref List<Vector3> theInput)
    {
        int n;
        int i;
        n = theInput.Count - 1;

        Vector3[] gamma = new Vector3[n + 1];
        Vector3[] delta = new Vector3[n + 1];
        Vector3[] D = new Vector3[n + 1];
        // gamma holds the reciprocal pivots 0.5, 1/3.5 ≈ 0.286, 1/3.714 ≈ 0.269, settling near
        // 0.268, and is the same on every axis.
        gamma[0] = new Vector3(0.5f, 0.5f, 0.5f);
        for (i = 1; i < n; ++i)
        {
            gamma[i].x = 1f / (4f - gamma[i - 1].x);
            gamma[i].y = 1f / (4f - gamma[i - 1].y);
            gamma[i].z = 1f / (4f - gamma[i - 1].z);
        }

        gamma[n].x = 1f / (2f - gamma[n - 1].x);
        gamma[n].y = 1F / (2F - gamma[n - 1].y);
        gamma[n].z = 1F / (2F - gamma[n - 1].z);


        delta[0].x = 3f * (theInput[1].x - theInput[0].x) * gamma[0].x;
        delta[0].y = 3f * (theInput[1].y - theInput[0].y) * gamma[0].y;
        delta[0].z = 3f * (theInput[1].z - theInput[0].z) * gamma[0].z;

        for (i = 1; i < n; i++)
        {
            delta[i].x = (3f * (theInput[i + 1].x - theInput[i - 1].x) - delta[i - 1].x) * gamma[i].x;
            delta[i].y = (3f * (theInput[i + 1].y - theInput[i - 1].y) - delta[i - 1].y) * gamma[i].y;
            delta[i].z = (3f * (theInput[i + 1].z - theInput[i - 1].z) - delta[i - 1].z) * gamma[i].z;
        }

        delta[n].x = (3f * (theInput[n].x - theInput[n - 1].x) - delta[n - 1].x) * gamma[n].x;
        delta[n].y = (3f * (theInput[n].y - theInput[n - 1].y) - delta[n - 1].y) * gamma[n].y;
        delta[n].z = (3f * (theInput[n].z - theInput[n - 1].z) - delta[n - 1].z) * gamma[n].z;

        // For the two points 0 and 3 on one axis, gamma is 0.5 and 2/3 and delta is 4.5 and 3, so
        // D is 3 at both ends and the segment is straight.
        D[n] = delta[n];

        for (i = n - 1; i >= 0; i--)
        {
            D[i] = delta[i] - Vector3.Scale(gamma[i], D[i + 1]);
        }

        for (i = 0; i < n; ++i)
        {

            // A segment between identical points becomes a constant cubic that stays at that
            // point.
            if (theInput[i] == theInput[i + 1])
            {
                this.mCubics.Add(new Cubic(theInput[i], Vector3.zero, Vector3.zero, Vector3.zero));
                continue;
            }

            Vector3 s = theInput[i];
            Vector3 A = D[i];
            // B and C are the u² and u³ coefficients, chosen so the segment ends at the next point
            // with derivative D[i+1].
            Vector3 B = new Vector3(3f * (theInput[i + 1].x - theInput[i].x) - 2 * D[i].x - D[i + 1].x,
                                    3f * (theInput[i + 1].y - theInput[i].y) - 2 * D[i].y - D[i + 1].y,
                                    3f * (theInput[i + 1].z - theInput[i].z) - 2 * D[i].z - D[i + 1].z);
            Vector3 C = new Vector3(2f * (theInput[i].x - theInput[i + 1].x) + D[i].x + D[i + 1].x,
                                    2f * (theInput[i].y - theInput[i + 1].y) + D[i].y + D[i + 1].y,
                                    2f * (theInput[i].z - theInput[i + 1].z) + D[i].z + D[i + 1].z);

            this.mCubics.Add(new Cubic(s, A, B, C));
        }
    }

    /// <summary>
    /// Here the first and last equations wrap around, so row 0 also holds D(n) and row n holds
    /// D(0). The solve carries an extra fill-in column and adds one cubic per point, the last one
    /// running from point n back to point 0.
    /// </summary>
    void CompileClosed(ref List<Vector3> theInput)
    {
        int n;
        int i;
        n = theInput.Count - 1;

        Vector3[] b = new Vector3[n + 1];
        Vector3[] c = new Vector3[n + 1];
        Vector3[] a = new Vector3[n + 1];
        Vector3[] delta = new Vector3[n + 1];

        Vector3 gamma;
        // c holds the reciprocal pivots, b holds the wrap-around column carried down each row, and
        // a holds the reduced right-hand sides, all starting from the first pivot 1/4.
        b[1].x = c[1].x = gamma.x = 0.25f;
        b[1].y = c[1].y = gamma.y = 0.25f;
        b[1].z = c[1].z = gamma.z = 0.25f;
        a[0].x = gamma.x * 3f * (theInput[1].x - theInput[n].x);
        a[0].y = gamma.y * 3f * (theInput[1].y - theInput[n].y);
        a[0].z = gamma.z * 3f * (theInput[1].z - theInput[n].z);

        // These track the last row's right-hand side, the coefficient of the unknown being
        // eliminated from it, and its diagonal, starting at 3(p0 − p(n−1)), 1 and 4.
        Vector3 alpha, beta;
        Vector3 divisor = new Vector3(4f, 4f, 4f);
        alpha.x = 3 * (theInput[0].x - theInput[n - 1].x);
        alpha.y = 3 * (theInput[0].y - theInput[n - 1].y);
        alpha.z = 3 * (theInput[0].z - theInput[n - 1].z);
        beta = new Vector3(1f, 1f, 1f);

        for (i = 1; i < n; i++)
        {
            c[i + 1].x = gamma.x = 1f / (4f - c[i].x);
            c[i + 1].y = gamma.y = 1f / (4f - c[i].y);
            c[i + 1].z = gamma.z = 1f / (4f - c[i].z);
            b[i + 1].x = -gamma.x * b[i].x;
            b[i + 1].y = -gamma.y * b[i].y;
            b[i + 1].z = -gamma.z * b[i].z;
            a[i].x = gamma.x * (3f * (theInput[i + 1].x - theInput[i - 1].x) - a[i - 1].x);
            a[i].y = gamma.y * (3f * (theInput[i + 1].y - theInput[i - 1].y) - a[i - 1].y);
            a[i].z = gamma.z * (3f * (theInput[i + 1].z - theInput[i - 1].z) - a[i - 1].z);

            divisor -= Vector3.Scale(beta, b[i]);
            alpha -= Vector3.Scale(beta, a[i - 1]);
            beta = Vector3.Scale(-c[i], beta);

        }

        divisor -= Vector3.Scale(beta + Vector3.one, c[n] + b[n]);

        a[n] = alpha - Vector3.Scale(beta + Vector3.one, a[n - 1]);

        // delta[n] is solved first because every other delta depends on it through the fill-in
        // column.
        delta[n].x = a[n].x / divisor.x;
        delta[n].y = a[n].y / divisor.y;
        delta[n].z = a[n].z / divisor.z;
        delta[n - 1] = a[n - 1] - Vector3.Scale(c[n] + b[n], delta[n]);
        for (i = n - 2; i >= 0; i--)
            delta[i] = a[i] - Vector3.Scale(c[i + 1], delta[i + 1]) - Vector3.Scale(b[i + 1], delta[n]);

        for (i = 0; i < n; ++i)
        {

            if (theInput[i] == theInput[i + 1])
            {
                this.mCubics.Add(new Cubic(theInput[i], Vector3.zero, Vector3.zero, Vector3.zero));
                continue;
            }

            Vector3 s = theInput[i];
            Vector3 A = delta[i];
            Vector3 B = new Vector3(3f * (theInput[i + 1].x - theInput[i].x) - 2 * delta[i].x - delta[i + 1].x,
                                    3f * (theInput[i + 1].y - theInput[i].y) - 2 * delta[i].y - delta[i + 1].y,
                                    3f * (theInput[i + 1].z - theInput[i].z) - 2 * delta[i].z - delta[i + 1].z);
            Vector3 C = new Vector3(2f * (theInput[i].x - theInput[i + 1].x) + delta[i].x + delta[i + 1].x,
                                    2f * (theInput[i].y - theInput[i + 1].y) + delta[i].y + delta[i + 1].y,
                                    2f * (theInput[i].z - theInput[i + 1].z) + delta[i].z + delta[i + 1].z);

            this.mCubics.Add(new Cubic(s, A, B, C));
        }

        Vector3 s1 = theInput[n];
        Vector3 A1 = delta[n];
        Vector3 B1 = new Vector3(3f * (theInput[0].x - theInput[n].x) - 2 * delta[n].x - delta[0].x,
                                3f * (theInput[0].y - theInput[n].y) - 2 * delta[n].y - delta[0].y,
                                3f * (theInput[0].z - theInput[n].z) - 2 * delta[n].z - delta[0].z);
        Vector3 C1 = new Vector3(2f * (theInput[n].x - theInput[0].x) + delta[n].x + delta[0].x,
                                2f * (theInput[n].y - theInput[0].y) + delta[n].y + delta[0].y,
                                2f * (theInput[n].z - theInput[0].z) + delta[n].z + delta[0].z);

        this.mCubics.Add(new Cubic(s1, A1, B1, C1));
    }

    public int CubicCount
    {
        get { return this.mCubics.Count; }

    }

    /// <summary>
    /// Unlike Tangent, this takes a segment index and that segment's own parameter.
    /// </summary>
    public Vector3 Eval(int cubic, float time)
    {
        return this.mCubics[cubic].Eval(time);
    }

    public Vector3 Tangent(float time)
    {
        // With 4 cubics, time 0.6 gives 2.4, so segment 2 at u 0.4. Time 1 is clamped to segment 3
        // at u 1.
        int offset = Mathf.Min((int)(this.mCubics.Count * time), this.mCubics.Count - 1);
        return this.mCubics[offset].Tangent(this.mCubics.Count * time - offset);
    }

    public float Length(int cubic)
    {
        return this.mCubics[cubic].Length;
    }

    public float NormLength(int cubic)
    {
        return this.mCubics[cubic].NormLength;
    }
}
