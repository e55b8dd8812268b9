/*
 * Checks four engine rules by building each object fresh and asserting its results, with no
 * program fixture. The rules are rank insertion in a high score table, lerp and step lookups on a
 * float curve, category-filtered gravity pull with removal at the centre, and how a 2D collision
 * grid bins objects and links neighbour cells.
 */
using System;
using LorlaRix;
using LorlaRix.Utility_Classes;
using Microsoft.Xna.Framework;
using Xunit;

namespace IrisFreestyle.Tests
{
    // The engine's rules that the game's jobs rest on: high score tables, value curves, gravity, the collision grid.
    public class EngineRulesTests
    {
        [Fact]
        public void HighScores_InsertsByRankAndPushesLowerScoresDown()
        {
            HighScores oScores = new HighScores();
            // AddScore returns the rank the score lands at. 500 in an empty table takes rank 0,
            // then 900 takes rank 0 and pushes 500 down, and 700 lands between them at rank 1.
            Assert.Equal(0, oScores.AddScore(500, "A"));
            Assert.Equal(0, oScores.AddScore(900, "B"));
            Assert.Equal(1, oScores.AddScore(700, "C"));

            // The range slice checks only the top three ranks, the ones the three inserts filled.
            Assert.Equal(new[] { 900, 700, 500 }, oScores.mHighScores[..3]);
            Assert.Equal(new[] { "B", "C", "A" }, oScores.mNames[..3]);
            Assert.Equal(1, oScores.GetHighestRankMatchingScore(700));

            // Adding mNumRecords scores from 1000 upward pushes every earlier entry out. The top
            // value of 1009 means the table holds ten records, and 10 is below every one of them,
            // so it gets -1 (not ranked).
            for (int i = 0; i < HighScores.mNumRecords; i++)
                oScores.AddScore(1000 + i, "X");
            Assert.Equal(-1, oScores.AddScore(10, "low"));
            Assert.Equal(1009, oScores.mHighScores[0]);
        }

        [Fact]
        public void ValueCurve_LerpInterpolatesAndStepHoldsUntilTheNextKey()
        {
            // Keys are added out of order (10, 0, 20), and the expected values require GetValue to
            // treat them sorted by key.
            FloatCurve oCurve = new FloatCurve();
            oCurve.AddEntry(10f, 100f);
            oCurve.AddEntry(0f, 0f);
            oCurve.AddEntry(20f, 300f);

            oCurve.CurveBehavior = CurveBehavior.Lerp;
            // Worked values: 5 is halfway from (0,0) to (10,100), giving 50. 15 is halfway from
            // (10,100) to (20,300), giving 200. 99 lies past the last key and holds at 300.
            Assert.Equal(50f, oCurve.GetValue(5f), 3);
            Assert.Equal(200f, oCurve.GetValue(15f), 3);
            Assert.Equal(300f, oCurve.GetValue(99f), 3);

            oCurve.CurveBehavior = CurveBehavior.Step;
            // Step holds the value of the key at or below the input: 9.9 still gives key 0's value
            // and 10 switches to 100. GetClosestIndex(19) is expected to be 1, key 10 in sorted
            // order, even though 20 is nearer.
            Assert.Equal(0f, oCurve.GetValue(9.9f));
            Assert.Equal(100f, oCurve.GetValue(10f));
            Assert.Equal(1, oCurve.GetClosestIndex(19f));
        }

        [Fact]
        public void GravitySource_PullsTowardsItselfOnlyForMatchingCategories()
        {
            GravitySource oSource = new GravitySource(new Vector2(100, 0), 10f, 2f, 10f, 200f, false);
            oSource.GravityCategory = GravitySourceCategory.Category3;
            GameTime oTime = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            var oSources = new System.Collections.Generic.List<GravitySource> { oSource };

            // An object at rest at the origin over a one-second frame, with a mask that includes
            // Category3, must gain positive X velocity towards the source at (100,0) and report
            // that source as the strongest pull.
            GravityReturnData oPulled = GravitySource.GetGravityAffectedVelocity(oSources, Vector2.Zero, Vector2.Zero, oTime, 1000f, 1f,
                GravitySourceCategory.Category3 | GravitySourceCategory.Category5);
            Assert.True(oPulled.vecNewVelocity.X > 0);
            Assert.Same(oSource, oPulled.oGreatestAppliedGravitySource);

            // A mask without Category3 leaves the velocity at zero and reports no source.
            GravityReturnData oIgnored = GravitySource.GetGravityAffectedVelocity(oSources, Vector2.Zero, Vector2.Zero, oTime, 1000f, 1f,
                GravitySourceCategory.Category5);
            Assert.Equal(Vector2.Zero, oIgnored.vecNewVelocity);
            Assert.Null(oIgnored.oGreatestAppliedGravitySource);

            // With DeactiveObjectsInCenter set, an object 5 units from the source's centre is
            // flagged for removal.
            oSource.DeactiveObjectsInCenter = true;
            Assert.True(GravitySource.GetGravityAffectedVelocity(oSources, new Vector2(95, 0), Vector2.Zero, oTime, 1000f, 1f,
                GravitySourceCategory.AllCategories).bRemoveNow);
        }

        [Fact]
        public void CollisionGrid2D_BinsObjectsByPositionAndLinksAllEightNeighbours()
        {
            // A 30 by 30 area from the origin with cell size 10 gives a 3 by 3 grid, and (15,15)
            // falls in its middle cell.
            CollisionGrid2D oGrid = new CollisionGrid2D(Vector2.Zero, new Vector2(30, 30), 10f);
            GameObject oObject = new GameObject();
            oObject.mPosition = new Vector3(15, 15, 0);
            oGrid.AddObject(oObject);

            CollisionCell2D oCenter = oGrid.GetCell(15, 15);
            Assert.Same(oCenter, oObject.CollisionCell);
            Assert.Contains(oObject, oCenter.Objects);
            // The middle cell has all eight neighbours. Slot 0 holds the cell at (5,15), slot 3
            // the one at (25,5) and slot 5 the one at (25,25). The corner cell at (5,5) reaches
            // the middle through slot 5 and has nothing in slot 1, an edge slot.
            Assert.All(oCenter.AdjacentCells, oCell => Assert.NotNull(oCell));
            Assert.Same(oGrid.GetCell(25, 25), oCenter.AdjacentCells[5]);
            Assert.Same(oGrid.GetCell(5, 15), oCenter.AdjacentCells[0]);
            Assert.Same(oGrid.GetCell(25, 5), oCenter.AdjacentCells[3]);
            Assert.Same(oCenter, oGrid.GetCell(5, 5).AdjacentCells[5]);
            Assert.Null(oGrid.GetCell(5, 5).AdjacentCells[1]);

            // Moving the object does not rebin it; the grid's Update does, taking it out of the
            // old cell and into the new one.
            oObject.mPosition = new Vector3(25, 5, 0);
            oGrid.Update();
            Assert.DoesNotContain(oObject, oCenter.Objects);
            Assert.Same(oGrid.GetCell(25, 5), oObject.CollisionCell);

            // RemoveObject must empty both the grid's list and the cell's list.
            oGrid.RemoveObject(oObject);
            Assert.Empty(oGrid.Objects);
            Assert.Empty(oGrid.GetCell(25, 5).Objects);
        }
    }
}
