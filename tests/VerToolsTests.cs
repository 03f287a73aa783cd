/*
 * Checks the VerTools wrappers on a project the constructor opens with millimetre lengths, levels
 * at 0 and 10, three view family types, two wall types, two grid types and one room. Named picks
 * these by exact name, so tests compare created elements, type ids and levels against them. The
 * static creation application, line and plane are shared by every test, and several assertions
 * check that wrappers hand back these same objects. Geometric results go through AssertPoint with
 * a small tolerance, so computed trigonometry need not match exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using RevitUtils;
using Xunit;

namespace RevitUtils.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the constructor opens a fresh project every
    /// time and no test sees another's elements.
    /// </summary>
    public class VerToolsTests : AddInTest
    {
        /// <summary>
        /// Used only by the curve factories that take an application.
        /// </summary>
        private static readonly Autodesk.Revit.Creation.Application App = new Autodesk.Revit.Creation.Application();
        private static readonly XYZ Zero = new XYZ(0, 0, 0);
        /// <summary>
        /// Runs from the origin to (4,0,0); several tests check that wrappers return this very
        /// object.
        /// </summary>
        private static readonly Line Line = Line.CreateBound(Zero, new XYZ(4, 0, 0));
        /// <summary>
        /// Origin (1,0,0) with basis X and Y, so its normal is (0,0,1) and arcs built on it centre
        /// on (1,0,0).
        /// </summary>
        private static readonly Plane Plane = Plane.CreateByOriginAndBasis(new XYZ(1, 0, 0), new XYZ(1, 0, 0), new XYZ(0, 1, 0));

        private readonly Document doc;

        public VerToolsTests()
        {
            // Level 2 sits at 10, the height GetLevelPlaneReference is expected to report.
            doc = Open("Units: UT_Length; DUT_MILLIMETERS", "Level: Level 1; 0", "Level: Level 2; 10",
                "ViewFamilyType: 3D View; ThreeDimensional", "ViewFamilyType: Floor Plan; FloorPlan", "ViewFamilyType: Ceiling Plan; CeilingPlan",
                "WallType: Generic - 200mm", "WallType: Brick", "GridType: 6.5mm Bubble", "GridType: Wide", "Room: Office");
        }

        private T Named<T>(string name) where T : Element
        {
            // Single throws when no element or more than one has the name, so each name the
            // constructor writes must be unique within its class.
            return new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().Single(e => e.Name == name);
        }

        private static void AssertPoint(double x, double y, double z, XYZ point)
        {
            // Differences below 1e-9 count as equal, since arc and rotation points come from sine
            // and cosine.
            Assert.Equal(new[] { x, y, z }, new[] { point.X, point.Y, point.Z }, (a, b) => Math.Abs(a - b) < 1e-9);
        }

        [Fact]
        public void ReadsTheLengthUnits()
        {
            // Both the length shortcut and the general UT_Length lookup must give the millimetres
            // from the Units line.
            Assert.Equal(DisplayUnitType.DUT_MILLIMETERS, VerTools.GetDisplayUnitType(VerTools.GetLengthUnitOptions(doc)));
            Assert.Equal(DisplayUnitType.DUT_MILLIMETERS, VerTools.GetDisplayUnitType(VerTools.GetFormatOption(doc, UnitType.UT_Length)));
        }

        [Fact]
        public void FindsElementsLevelsParametersAndTypes()
        {
            Level level = Named<Level>("Level 2");
            Wall wall = VerTools.CreateWall(doc, Line, level, false);
            Family door = FamilyTools.LoadFamily(Write("Door.rfa", "Parameter: Mark; String; PG_IDENTITY_DATA", "Type: D1; Mark=A", "Type: D2"));
            GeometryElement geometry = new GeometryElement();

            Assert.Same(wall, VerTools.GetElement(doc, wall.Id));
            // Lookup by the UniqueId string finds the same element as by ElementId.
            Assert.Same(wall, VerTools.GetElement(doc, wall.UniqueId));
            Assert.Same(level, VerTools.GetLevel(wall));
            // A null element gives a null level instead of throwing.
            Assert.Null(VerTools.GetLevel(null));
            Assert.Same(level, VerTools.GetWallLevel(wall));
            Assert.Equal(new[] { "D1", "D2" }, VerTools.GetFamilySymbols(door).Select(s => s.Name));
            // Types are in file order, so index 0 is D1 with Mark A.
            Assert.Equal("A", VerTools.GetParameterByName(VerTools.GetFamilySymbols(door)[0], "Mark").AsString());
            // A GeometryElement is passed through unchanged.
            Assert.Same(geometry, VerTools.GetGeometryElement(geometry));
        }

        // FloorPlan takes the floor plan type, the others the ceiling plan type.
        [Fact]
        public void CreatesViews()
        {
            Level level = Named<Level>("Level 2");
            View3D view3D = VerTools.CreateView3D(doc, new XYZ(1, 1, 1));
            ViewPlan floor = VerTools.CreateViewPlan(doc, "Level 2 Floor", level, ViewPlanType.FloorPlan);
            ViewPlan ceiling = VerTools.CreateViewPlan(doc, "Level 2 Ceiling", level, ViewPlanType.CeilingPlan);

            // The new 3D view is stored in the document.
            Assert.Same(view3D, doc.GetElement(view3D.Id));
            Assert.Equal(Named<ViewFamilyType>("3D View").Id, view3D.GetTypeId());
            Assert.Equal(Named<ViewFamilyType>("Floor Plan").Id, floor.GetTypeId());
            Assert.Equal(Named<ViewFamilyType>("Ceiling Plan").Id, ceiling.GetTypeId());
            // The plan's level is the one passed in, and the given name becomes the view's name.
            Assert.Equal(level.Id, floor.LevelId);
            Assert.Equal("Level 2 Floor", floor.Name);
            Assert.Equal("Level 2 Ceiling", ceiling.Name);
        }

        [Fact]
        public void CreatesWalls()
        {
            // An explicit wall type and level are used as given.
            Wall brick = VerTools.CreateWall(doc, Line, Named<WallType>("Brick"), Named<Level>("Level 2"), 3, 0, false, false);
            // Without a wall type the wall takes "Generic - 200mm", listed before Brick in the
            // project.
            Wall generic = VerTools.CreateWall(doc, Line, Named<Level>("Level 1"), true);

            Assert.Equal(Named<WallType>("Brick").Id, brick.GetTypeId());
            Assert.Equal(Named<Level>("Level 2").Id, brick.LevelId);
            Assert.Equal(Named<WallType>("Generic - 200mm").Id, generic.GetTypeId());
            Assert.Equal(Named<Level>("Level 1").Id, generic.LevelId);
        }

        // Deleting a level deletes what stands on it.
        [Fact]
        public void HidesAndDeletesElements()
        {
            Level level = Named<Level>("Level 2");
            // A null direction is accepted.
            View view = VerTools.CreateView3D(doc, null);
            ElementSet set = new ElementSet();
            set.Insert(VerTools.CreateWall(doc, Line, level, false));
            set.Insert(Named<Room>("Office"));
            // Copied to a list before deleting so each element can still be checked afterwards.
            List<Element> elements = set.Cast<Element>().ToList();

            // Hiding and unhiding act on every element of the set, wall and room alike.
            VerTools.HideElement(view, set);
            Assert.All(elements, e => Assert.True(e.IsHidden(view)));
            VerTools.UnhideElement(view, set);
            Assert.All(elements, e => Assert.False(e.IsHidden(view)));
            VerTools.DeleteElements(doc, set);
            // After DeleteElements none of the ids resolve any more.
            Assert.All(elements, e => Assert.Null(doc.GetElement(e.Id)));

            Wall wall = VerTools.CreateWall(doc, Line, level, false);
            ViewPlan plan = VerTools.CreateViewPlan(doc, "Plan", level, ViewPlanType.FloorPlan);
            // The returned ids list the level first, then the wall and plan standing on it, in
            // creation order.
            Assert.Equal(new[] { level.Id, wall.Id, plan.Id }, VerTools.DeleteOneElement(doc, level));
            Assert.Null(doc.GetElement(wall.Id));
        }

        // CreateArc passes the lower angle first.
        [Fact]
        public void BuildsCurvesAndTransforms()
        {
            XYZ one = new XYZ(1, 0, 0), two = new XYZ(2, 1, 0);
            // Origin (1,1,0) and direction (0,2,0); the direction comes back normalised to (0,1,0)
            // and the line has no bounds.
            Line unbound = VerTools.CreateUnbound(App, new XYZ(1, 1, 0), new XYZ(0, 2, 0));
            // Angles are given high first, 3.0 then 1.0; the arc still starts at 1.0 and ends at
            // 3.0 around centre (1,0,0) with radius 2.
            Arc planeArc = VerTools.CreateArc(App, Plane, 2, 3.0, 1.0);
            // The same arc built from centre and axes instead of the plane.
            Arc axesArc = VerTools.CreateArc(App, one, 2, 3.0, 1.0, Plane.XVec, Plane.YVec);
            // From (1,0,0) to (-1,0,0) through (0,1,0); the second argument becomes the end point.
            Arc threePoint = VerTools.CreateArc(App, one, new XYZ(-1, 0, 0), new XYZ(0, 1, 0));
            // The line from 0 to 4 on X, moved by (1,2,3), ends at (1,2,3) and (5,2,3).
            Curve moved = VerTools.CreateTransformed(VerTools.CreateLineBound(App, Zero, new XYZ(4, 0, 0)), VerTools.CreateTranslation(new XYZ(1, 2, 3)));

            AssertPoint(4, 0, 0, VerTools.GetCurveEndPoint(Line, 1));
            Assert.False(unbound.IsBound);
            AssertPoint(0, 1, 0, unbound.Direction);
            foreach (Arc arc in new[] { planeArc, axesArc })
            {
                // At angle 1.0 the start is (1 + 2cos 1, 2sin 1, 0), about (2.08, 1.68, 0).
                AssertPoint(1 + 2 * Math.Cos(1.0), 2 * Math.Sin(1.0), 0, arc.GetEndPoint(0));
                AssertPoint(1 + 2 * Math.Cos(3.0), 2 * Math.Sin(3.0), 0, arc.GetEndPoint(1));
            }
            AssertPoint(-1, 0, 0, threePoint.GetEndPoint(1));
            AssertPoint(1, 2, 3, moved.GetEndPoint(0));
            AssertPoint(5, 2, 3, moved.GetEndPoint(1));
            // A quarter turn about Z at the origin takes (1,0,0) to (0,1,0).
            AssertPoint(0, 1, 0, VerTools.CreateRotation(new XYZ(0, 0, 1), Math.PI / 2).OfPoint(one));
            // About Z through (1,1,0): (2,1,0) lies (1,0,0) from the pivot, turns to (0,1,0) and
            // lands at (1,2,0).
            AssertPoint(1, 2, 0, VerTools.CreateRotationAtPoint(new XYZ(0, 0, 1), Math.PI / 2, new XYZ(1, 1, 0)).OfPoint(two));
            // The end reference of a curve or an edge carries the end point as GlobalPoint.
            AssertPoint(4, 0, 0, VerTools.GetEndPointReference(Line, 1).GlobalPoint);
            AssertPoint(0, 0, 0, VerTools.GetEndPointReference(new Edge(Line), 0).GlobalPoint);
            AssertPoint(0, 0, 1, VerTools.Normal(new PlanarFace(new XYZ(0, 0, 1))));
            // The sketch plane on Plane reports (0,0,1), the cross product of its X and Y bases.
            AssertPoint(0, 0, 1, VerTools.GetSketchPlaneNormal(SketchPlane.Create(doc, Plane)));
        }

        [Fact]
        public void ReadsSketchAndReferencePlanes()
        {
            Level level = Named<Level>("Level 2");
            // Bubble end at the origin, free end (0,5,0), cut vector (0,0,1): direction (0,1,0)
            // crossed with (0,0,1) gives the (1,0,0) normal checked below.
            ReferencePlane referencePlane = doc.Create.NewReferencePlane(Zero, new XYZ(0, 5, 0), new XYZ(0, 0, 1), VerTools.CreateView3D(doc, null));

            // GetPlane returns the same Plane object the sketch plane was created on.
            Assert.Same(Plane, VerTools.GetPlane(VerTools.CreateSketchPlane(doc, Plane)));
            AssertPoint(1, 0, 0, VerTools.GetPlane(referencePlane).Normal);
            Assert.Equal(referencePlane.Id, VerTools.GetReference(referencePlane).ElementId);
            Assert.Equal(level.Id, VerTools.GetLevelPlaneReference(level).ElementId);
            // The level reference lies at Level 2's elevation, z = 10.
            AssertPoint(0, 0, 10, VerTools.GetLevelPlaneReference(level).GlobalPoint);
        }

        [Fact]
        public void ChangesTheSelection()
        {
            Selection selection = RevitTools.RevitUIDoc.Selection;
            Level level1 = Named<Level>("Level 1"), level2 = Named<Level>("Level 2");

            // AddToSelection appends, so both levels end up selected in call order.
            VerTools.AddToSelection(selection, level1);
            VerTools.AddToSelection(selection, level2);
            Assert.Equal(new[] { level1, level2 }, VerTools.GetSelectionSet(selection, doc).Cast<Element>());
            // AddSetToSelection replaces the selection: afterwards only the room is selected.
            VerTools.AddSetToSelection(doc, selection, new List<ElementId> { Named<Room>("Office").Id });
            Assert.Equal(new[] { Named<Room>("Office").Id }, selection.GetElementIds());
            VerTools.ClearSelection(selection);
            Assert.Empty(selection.GetElementIds());
        }

        [Fact]
        public void CreatesLevelsAndGrids()
        {
            // Elevation 30 is read back through the document.
            Level level = VerTools.CreateLevel(doc, 30);
            // A new grid takes "6.5mm Bubble", listed before Wide in the project.
            Grid grid = VerTools.NewGridL(doc, Line);
            Arc arc = Arc.Create(Plane, 2, 0, 1);

            Assert.Equal(30, ((Level)doc.GetElement(level.Id)).Elevation);
            Assert.Same(Named<GridType>("6.5mm Bubble"), VerTools.GetGridType(grid));
            // The arc grid keeps the same curve object.
            Assert.Same(arc, VerTools.NewGridA(doc, arc).Curve);
            VerTools.SetGridType(grid, Named<GridType>("Wide"));
            Assert.Same(Named<GridType>("Wide"), VerTools.GetGridType(grid));
            // The grid then spans 0 to 30, the lowest and highest of the level elevations 0, 10
            // and 30.
            VerTools.Maximize3DExtents(grid);
            Assert.Equal(new[] { 0.0, 30.0 }, new[] { grid.BottomElevation, grid.TopElevation });
        }

        [Fact]
        public void TagsRoomsAndReadsBoundarySegments()
        {
            Room office = Named<Room>("Office");
            Wall wall = VerTools.CreateWall(doc, Line, Named<Level>("Level 1"), false);
            // The segment pairs the wall's id with Line.
            BoundarySegment segment = new BoundarySegment(wall.Id, Line);

            // Placed at UV (1,2) in a 3D view; the tag is stored in the document and points back
            // at the room.
            RoomTag tag = VerTools.NewRoomTag(doc.Create, office, new UV(1, 2), VerTools.CreateView3D(doc, null));

            Assert.Same(office, tag.Room);
            Assert.Same(tag, doc.GetElement(tag.Id));
            Assert.Same(Line, VerTools.GetBoundaryCurve(segment));
            // The boundary element is the wall looked up from the segment's id.
            Assert.Same(wall, VerTools.GetBoundaryElement(doc, segment));
        }
    }
}
