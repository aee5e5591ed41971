/*
 * Tests pure game rules directly, without launching the game: hit and level-up scoring, converting
 * a layer bitmask to a layer, ear-clipping triangulation, and segment intersection. The assembly
 * attribute makes every test class in the assembly run one at a time, since the other classes
 * share the console, saved preferences and static instances.
 */
using Assets.Game.Scripts.Logic;
using System.Linq;
using Assets.Game.Scripts.Shape;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    [Fact]
    public void ScoreLogicGivesTenOverTheIntervalAndFourTimesTheLevel()
    {
        // 10 / 0.5 = 20. 10 / 3 = 3.33, which gives 3.
        Assert.Equal(20, ScoreLogic.GetScoreFromHit(0.5f));
        Assert.Equal(3, ScoreLogic.GetScoreFromHit(3f));
        // Four times the level: 4 × 7 = 28.
        Assert.Equal(28, ScoreLogic.GetScoreFromLevelUp(7));
    }

    [Fact]
    public void BitmaskToLayerTakesTheHighestBit()
    {
        // 256 is bit 8. When several bits are set the highest one wins, so 256 | 512 gives 9. A
        // mask of 0 gives 31.
        Assert.Equal(8, SlimeManager.BitmaskToLayer(256));
        Assert.Equal(9, SlimeManager.BitmaskToLayer(256 | 512));
        Assert.Equal(0, SlimeManager.BitmaskToLayer(1));
        Assert.Equal(31, SlimeManager.BitmaskToLayer(0));
    }

    [Fact]
    public void TriangulateClipsEarsOfEitherWinding()
    {
        var square = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
        var clockwise = new[] { square[3], square[2], square[1], square[0] };
        var concave = new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 2), new Vector2(1, 1), new Vector2(0, 2) };
        // A four-corner polygon gives two triangles, six indices, whichever way it winds.
        Assert.Equal(6, new Triangulator(square).Triangulate().Length);
        Assert.Equal(6, new Triangulator(clockwise).Triangulate().Length);
        var triangles = new Triangulator(concave).Triangulate();
        // The five-point concave shape gives three triangles, nine indices.
        Assert.Equal(9, triangles.Length);
        // The reflex corner (1, 1) never cuts an ear across the notch: no triangle is 0, 2, 4.
        for (int i = 0; i < 9; i += 3)
            Assert.NotEqual(new[] { 0, 2, 4 }, new[] { triangles[i], triangles[i + 1], triangles[i + 2] }.OrderBy(x => x));
        // Two points make no polygon, so no triangles come back.
        Assert.Empty(new Triangulator(new[] { square[0], square[1] }).Triangulate());
    }

    [Fact]
    public void LineIntersectionCountsTouchingButNeverParallel()
    {
        Assert.True(LineUtil.LineIntersection(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0)));
        // Segments that only touch at the shared end point (1, 1) count as intersecting.
        Assert.True(LineUtil.LineIntersection(new Vector2(0, 0), new Vector2(1, 1), new Vector2(1, 1), new Vector2(2, 0)));
        Assert.False(LineUtil.LineIntersection(new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1)));
        // Parallel segments and overlapping segments on the same line both count as not
        // intersecting.
        Assert.False(LineUtil.LineIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(1, 0), new Vector2(3, 0)));
        Assert.False(LineUtil.LineIntersection(new Vector2(0, 0), new Vector2(1, 1), new Vector2(2, 0), new Vector2(3, -1)));
    }
}
