/*
 * Tests whether segment p1–p2 crosses segment p3–p4. It first rejects pairs whose x or y ranges
 * don't overlap, then finds the crossing with cross products and checks that its parameter on each
 * segment falls within the segment. Parallel and collinear pairs return false.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Shape
{
    public class LineUtil
    {
        public static bool LineIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            float p1p2x = p2.x - p1.x;
            // Taken as p3 minus p4, the opposite direction to p1p2x; the same sign convention
            // carries into the denominator below.
            float p3p4x = p3.x - p4.x;
            float minp1p2x, maxp1p2x;
            if (p1p2x < 0)
            {
                minp1p2x = p2.x; maxp1p2x = p1.x;
            }
            else { maxp1p2x = p2.x; minp1p2x = p1.x; }
            // A positive p3p4x puts p3 right of p4, so p4 is that segment's minimum x and p3 its
            // maximum.
            if (p3p4x > 0)
            {
                // No overlap in x means no crossing; segments spanning x 0..1 and 2..3 return
                // false here.
                if (maxp1p2x < p4.x || p3.x < minp1p2x) return false;
            }
            else
            {
                if (maxp1p2x < p3.x || p4.x < minp1p2x) return false;
            }
            float p1p2y = p2.y - p1.y;
            float p3p4y = p3.y - p4.y;
            float minp1p2y, maxp1p2y;
            if (p1p2y < 0)
            {
                minp1p2y = p2.y; maxp1p2y = p1.y;
            }
            else { maxp1p2y = p2.y; minp1p2y = p1.y; }
            if (p3p4y > 0) { if (maxp1p2y < p4.y || p3.y < minp1p2y) return false; }
            else
            {
                if (maxp1p2y < p3.y || p4.y < minp1p2y) return false;
            }
            float p1p3x = p1.x - p3.x;
            float p1p3y = p1.y - p3.y;
            // a and b must lie between 0 and the denominator, whatever its sign, for the crossing to
            // fall on both segments.
            float a = p3p4y * p1p3x - p3p4x * p1p3y;
            // For p1=(0,0), p2=(2,2), p3=(0,2), p4=(2,0): a is -4 and the denominator -8, both
            // checks pass, b is -4, and the crossing lies at a/denominator = 0.5, the midpoint.
            float denominator = p1p2y * p3p4x - p1p2x * p3p4y;
            if (denominator > 0) { if (a < 0 || a > denominator) return false; }
            else { if (a > 0 || a < denominator) return false; }
            float b = p1p2x * p1p3y - p1p2y * p1p3x;
            if (denominator > 0) { if (b < 0 || b > denominator) return false; }
            else { if (b > 0 || b < denominator) return false; }
            // With a zero denominator the checks above pass only when a and b are also 0, so
            // parallel or collinear segments reach here and are rejected.
            if (denominator == 0) return false;
            return true;
        }

        /// <summary>
        /// True when a and b share a sign or either is zero.
        /// </summary>
        private static bool same_sign(float a, float b)
        {
            return (a * b >= 0);
        }
    }
}
