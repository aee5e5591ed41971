/*
 * Ear-clipping triangulation of a simple polygon given as ordered points, returning vertex indices
 * in triples. Vertex indices are first ordered counter-clockwise using the signed area. Each pass
 * then tests three consecutive remaining vertices, and when the corner is convex with no other
 * remaining vertex inside, it records the triangle and removes the middle vertex, until only two
 * are left. If 2×nv tries pass without a clip, the triangles found so far are returned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Triangulator
{
    private readonly Vector2[] _points;

    public Triangulator(Vector2[] points)
    {
        // ToArray copies the input, so later changes to the caller's array don't affect this
        // triangulator.
        _points = points.ToArray();
    }

    public Triangulator(Vector3[] points)
    {
        _points = new Vector2[points.Length];
        for (int i = 0; i < points.Length; ++i)
        {
            // The implicit Vector3-to-Vector2 conversion drops z, so points are treated as lying
            // in the xy plane.
            _points[i] = points[i];
        }
    }

    public int[] Triangulate()
    {
        var indices = new List<int>();

        var n = _points.Length;
        // Fewer than three points give an empty result.
        if (n < 3)
            return indices.ToArray();

        var V = new int[n];
        // A positive area means counter-clockwise order; otherwise indices are reversed so the
        // walk is always counter-clockwise, which Snip's convexity test assumes. The square
        // (0,0),(1,0),(1,1),(0,1) has area +1.
        if (Area() > 0)
        {
            for (var v = 0; v < n; v++)
                V[v] = v;
        }
        else
        {
            for (var v = 0; v < n; v++)
                V[v] = (n - 1) - v;
        }

        var nv = n;
        // Failed tests count down from twice the remaining vertex count; reaching zero ends the
        // loop with the triangles found so far.
        var count = 2 * nv;
        for (int m = 0, v = nv - 1; nv > 2;)
        {
            if (count-- <= 0)
                return indices.ToArray();

            // u, v and w are three consecutive remaining vertices, wrapping at nv; each pass
            // starts one vertex further on.
            var u = v;
            if (nv <= u)
                u = 0;
            v = u + 1;
            if (nv <= v)
                v = 0;
            var w = v + 1;
            if (nv <= w)
                w = 0;

            if (Snip(u, v, w, nv, V))
            {
                int a, b, c, s, t;
                a = V[u];
                b = V[v];
                c = V[w];
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                m++;
                // Shifting the later entries down removes v from V, so u and w become neighbours.
                for (s = v, t = v + 1; t < nv; s++, t++)
                    V[s] = V[t];

                nv--;
                count = 2 * nv;
            }
        }

        // Reversing the whole list also reverses each triple, so every triangle's winding flips
        // from counter-clockwise to clockwise.
        indices.Reverse();
        return indices.ToArray();
    }

    private float Area()
    {
        var n = _points.Length;
        var fArea = 0.0f;
        for (int p = n - 1, q = 0; q < n; p = q++)
        {
            Vector2 pval = _points[p];
            Vector2 qval = _points[q];
            // Shoelace formula: each edge adds its cross product, and half the sum is the signed
            // area.
            fArea += pval.x * qval.y - qval.x * pval.y;
        }

        return (fArea * 0.5f);
    }

    private bool Snip(int u, int v, int w, int n, int[] V)
    {
        int p;
        Vector2 A = _points[V[u]];
        Vector2 B = _points[V[v]];
        Vector2 C = _points[V[w]];
        // Cross product of AB and AC; at or below Epsilon the corner is clockwise or collinear and
        // can't be an ear.
        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
            return false;

        for (p = 0; p < n; p++)
        {
            if ((p == u) || (p == v) || (p == w))
                continue;

            Vector2 P = _points[V[p]];
            if (InsideTriangle(A, B, C, P))
                return false;
        }

        return true;
    }

    private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx = P.x - A.x; apy = P.y - A.y;
        bpx = P.x - B.x; bpy = P.y - B.y;
        cpx = P.x - C.x; cpy = P.y - C.y;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        // For a counter-clockwise triangle all three cross products are non-negative when P is
        // inside or on an edge, so a point on the boundary also blocks the ear.
        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }
}
