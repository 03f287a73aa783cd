/*
 * Thin static wrappers over the Revit API for unit settings, element lookup, view, wall, grid and
 * level creation, hiding and deleting, geometry building, selection and boundary segments. Most
 * methods pass their arguments straight to one Revit call and return its result. The set-based
 * helpers turn an ElementSet into a list of ElementIds first, because the view, document and
 * selection calls take ids rather than elements. Calls that create, delete or change model
 * elements need an open Revit transaction from the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Creation;
using Document = Autodesk.Revit.DB.Document;
using Application = Autodesk.Revit.Creation.Application;

public class VerTools
{
    #region Unit Options
    
    /// <summary>
    /// Reads the format options the document's unit settings hold for the given unit type.
    /// </summary>
    public static FormatOptions GetFormatOption(Document doc, UnitType unitType)
    {
        return doc.GetUnits().GetFormatOptions(unitType);
    }

    public static DisplayUnitType GetDisplayUnitType(FormatOptions options)
    {
        return options.DisplayUnits;
    }
    
    public static FormatOptions GetLengthUnitOptions(Document doc)
    {
        return doc.GetUnits().GetFormatOptions(UnitType.UT_Length);
    }
	
    #endregion

    #region Element Level

    public static Element GetElement(Document doc, ElementId id)
    {
        return doc.GetElement(id);
    }

    public static Element GetElement(Document doc, String id)
    {
        return doc.GetElement(id);
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    public static GeometryElement GetGeometryElement(GeometryElement geoElement)
    {
        return geoElement;
    }

    public static View3D CreateView3D(Document doc, XYZ dir)
    {
        // Gathers every ViewFamilyType and keeps those of the three-dimensional family; First()
        // throws InvalidOperationException when the document has none, and the new isometric view
        // uses the first match.
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        collector.OfClass(typeof(ViewFamilyType));
        IEnumerable<ViewFamilyType> viewFamilyTypes = from elem in collector
                                                      where (elem as ViewFamilyType).ViewFamily == ViewFamily.ThreeDimensional
                                                      select elem as ViewFamilyType;
        return View3D.CreateIsometric(doc, viewFamilyTypes.First().Id);
    }

	public static ViewPlan CreateViewPlan(Document doc, String name, Level level, ViewPlanType planType)
    {
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        collector.OfClass(typeof(ViewFamilyType));

        IEnumerable<ViewFamilyType> viewFamilyTypes = null;
        // Only FloorPlan selects the floor plan family; any other plan type, such as an area plan,
        // falls through to a ceiling plan view family type.
        if (planType == ViewPlanType.FloorPlan)
        {
            viewFamilyTypes = from elem in collector
                              where (elem as ViewFamilyType).ViewFamily == ViewFamily.FloorPlan
                              select elem as ViewFamilyType;
        }
        else
        {
            viewFamilyTypes = from elem in collector
                              where (elem as ViewFamilyType).ViewFamily == ViewFamily.CeilingPlan
                              select elem as ViewFamilyType;
        }

        ViewPlan view = ViewPlan.Create(doc, viewFamilyTypes.First().Id, level.Id);
        // The name is set only after ViewPlan.Create, since Create takes no name.
        view.Name=name; 
        return view;
    }

	#endregion

    #region Element Three

    public static Wall CreateWall(Document doc, Curve curve, WallType wallType, Level bottomLevel, double height, double offset, bool flip, bool structural)
    {
        // Height and offset are in Revit internal units (feet), measured from the bottom level.
        return Wall.Create(doc, curve, wallType.Id, bottomLevel.Id, height, offset, flip, structural);
    }

    public static Wall CreateWall(Document doc, Curve curve, Level level, bool structural)
    {
        return Wall.Create(doc, curve, level.Id, structural);
    }

	#endregion

    #region Selection Level

	public static void HideElement(View view, ElementSet set)
	{
		// HideElements takes ids, so each element in the set is reduced to its Id first.
		ICollection<ElementId> ec = new List<ElementId>();
		foreach (Element elem in set)
		{
			ec.Add(elem.Id);
		}
		view.HideElements(ec);
	}

	public static void UnhideElement(View view, ElementSet set)
	{
		// Same id conversion as HideElement, passed to UnhideElements.
		ICollection<ElementId> ec = new List<ElementId>();
		foreach (Element elem in set)
		{
			ec.Add(elem.Id);
		}
		view.UnhideElements(ec);
	}

	public static void DeleteElements(Document doc, ElementSet set)
	{
		ICollection<ElementId> ec = new List<ElementId>();
		foreach (Element elem in set)
		{
			ec.Add(elem.Id);
		}
		// The ids returned by Delete, which can include dependent elements removed along with the
		// given ones, are discarded here.
		doc.Delete(ec);
	}

	public static XYZ GetSketchPlaneNormal(SketchPlane skp)
	{
		return skp.GetPlane().Normal;
	}

    /// <summary>
    /// 删除一个元素。
    /// </summary>
	public static ICollection<ElementId> DeleteOneElement(Document doc, Element elem)
	{
		// The returned collection lists the element's id plus any dependent elements Revit deleted
		// with it.
		return doc.Delete(elem.Id);
	}

	public static Level GetWallLevel(Wall w)
	{
		// The as cast yields null when the LevelId does not resolve to a Level.
		return w.Document.GetElement(w.LevelId) as Level;
	}

	public static XYZ GetCurveEndPoint(Curve c, int index)
	{
		// Index 0 gives the start point and 1 the end point; other values make Revit throw.
		return c.GetEndPoint(index);
	}
    
    #endregion

    #region Geometry Level

    public static Line CreateLineBound(Application app, XYZ ptStart, XYZ ptEnd)
    {
        return Line.CreateBound(ptStart, ptEnd);
    }

    public static Arc CreateArc(Application app, Plane plane, double radius, double sAngle, double eAngle)
    {
        // Angles are put in ascending order before Arc.Create: with sAngle 3.0 and eAngle 1.0 the
        // arc is made from 1.0 to 3.0 radians; equal angles take the else branch unchanged.
        if (sAngle < eAngle)
        {
            return Arc.Create(plane, radius, sAngle, eAngle);
        }
        else
        {
            return Arc.Create(plane, radius, eAngle, sAngle);
        }
    }

    public static Arc CreateArc(Application app, XYZ end0, XYZ end1, XYZ pointOnArc)
    {
        // The arc runs between the two ends and passes through pointOnArc, which picks one of the
        // two possible arcs.
        return Arc.Create(end0, end1, pointOnArc);

    }

    public static Arc CreateArc(Application app, XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
    {
        // Same ascending-angle swap as the plane overload; the angles are measured from xAxis
        // toward yAxis around center.
        if (startAngle < endAngle)
        {
            return Arc.Create(center, radius, startAngle, endAngle, xAxis, yAxis);
        }
        else
        {
            return Arc.Create(center, radius, endAngle, startAngle, xAxis, yAxis);
        }
    }

    public static Transform CreateTranslation(XYZ vector)
    {
        return Transform.CreateTranslation(vector);
    }

    public static Curve CreateTransformed(Curve c, Transform transform)
    {
        // Returns a new transformed curve rather than moving c.
        return c.CreateTransformed(transform);
    }


    /// <summary>
    /// Creates an infinite line.
    /// </summary>
    public static Line CreateUnbound(Application app, XYZ origin, XYZ direction)
    {
        return Line.CreateUnbound(origin, direction);
    }

    /// <summary>
    ///  Get the reference at the specific end of the line
    /// </summary>
    public static Reference GetEndPointReference(Curve c, int index)
    {
        return c.GetEndPointReference(index);
    }

    public static Reference GetEndPointReference(Edge c, int index)
    {
        // Edge overload of the curve version, for end references taken from solid geometry.
        return c.GetEndPointReference(index);
    }
    
    public static Transform CreateRotation(XYZ axis, double angle)
    {
        // Rotation about an axis through the origin; angle is in radians.
        return Transform.CreateRotation(axis, angle);
    }

    public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
    {
        // Like CreateRotation, but the axis passes through the given origin point.
        return Transform.CreateRotationAtPoint(axis, angle, origin);
    }

    #endregion

    #region Room Tag

    public static RoomTag NewRoomTag(Autodesk.Revit.Creation.Document doc, Room r, UV position, View view)
    {
        // NewRoomTag expects a LinkElementId; wrapping the room's own id targets a room in this
        // document rather than a linked one.
        LinkElementId roomId = new LinkElementId(r.Id);
        return doc.NewRoomTag(roomId, position, view.Id);
    }

    #endregion
    
    #region Sketch Plane
    public static Plane GetPlane(SketchPlane skp)
    {
        return skp.GetPlane();
    }

    public static SketchPlane CreateSketchPlane(Document doc, Plane p)
    {
        return SketchPlane.Create(doc, p);
    }
	#endregion

    #region Set

    public static ElementSet GetSelectionSet(Selection sel, Document doc)
    {
        // Builds an ElementSet by resolving each selected id in doc, so the document must be the
        // one the selection belongs to.
        ElementSet elements = new ElementSet();
        ICollection<ElementId> elemIdSet = sel.GetElementIds();
        foreach (ElementId id in elemIdSet)
        {
            Element elem = doc.GetElement(id);
            elements.Insert(elem);
        }
        return elements;
    }

	public static void ClearSelection(Selection sel)
	{
		// The current id collection is emptied and written back, leaving nothing selected.
		ICollection<ElementId> ec = sel.GetElementIds();
		ec.Clear();
		sel.SetElementIds(ec);
	}

	public static void AddToSelection(Selection sel, Element elem)
	{
		// The new id is appended to the current ids and the whole collection is written back with
		// SetElementIds, which is what changes the selection.
		ICollection<ElementId> ec = sel.GetElementIds();
		ec.Add(elem.Id);
		sel.SetElementIds(ec);
	}

	public static void AddSetToSelection(Document doc, Selection sel, IList<ElementId> elemIdSet)
	{
		// Replaces the current selection with the given ids rather than adding to it.
		sel.SetElementIds(elemIdSet);
	}
    #endregion

    #region Get Parameter

    /// Get the parameter by the name. 

    public static Parameter GetParameterByName(Element elem, String paramName)
    {
        // LookupParameter returns null when no parameter has the name and the first match when
        // several share it.
        return elem.LookupParameter(paramName);
    }

    #endregion

    #region Get Symbols

    public static List<FamilySymbol> GetFamilySymbols(Family family)
    {
        List<FamilySymbol> familySymbols = new List<FamilySymbol>();
        Document doc = family.Document;

        // iterator family symbols and get all of family symbols 
        foreach (ElementId symbolId in family.GetFamilySymbolIds())
        {
            // Each symbol id is resolved in the family's own document; the as cast adds null for
            // an id that is not a FamilySymbol.
            familySymbols.Add(doc.GetElement(symbolId) as FamilySymbol);
        }
        return familySymbols;
    }

    #endregion

    #region Create Level

    #region Get Level
    public static Level GetLevel(Element elem)
    {
        // A null element yields null instead of throwing on elem.Document.
        if( elem != null )
        {
           return elem.Document.GetElement(elem.LevelId) as Level;
        }
        return null;    
    }

    public static XYZ Normal(PlanarFace pf)
    {
        return pf.FaceNormal;
    }
    #endregion

    #region Create Grid

    public static Autodesk.Revit.DB.Grid NewGridL(Document doc, Line l)
    {
        return Autodesk.Revit.DB.Grid.Create(doc, l);
    }

    public static Autodesk.Revit.DB.Grid NewGridA(Document doc, Arc a)
    {
        return Autodesk.Revit.DB.Grid.Create(doc, a);
    }

    public static GridType GetGridType(Autodesk.Revit.DB.Grid g)
    {
        // The grid type is found by resolving the grid's type id in its own document.
        return g.Document.GetElement(g.GetTypeId()) as GridType;
    }

    public static void SetGridType(Autodesk.Revit.DB.Grid g, GridType gt)
    {
        // Switches the grid to the given type through its type id.
        g.ChangeTypeId(gt.Id);
    }

    #endregion

    #region Create Level
    
    public static Level CreateLevel(Document doc, double elevation)
    {
        // Elevation is in Revit internal units (feet).
        return Level.Create(doc, elevation);
    }


    public static void Maximize3DExtents(Autodesk.Revit.DB.Grid g)
    {
        // Extends the grid's 3D extents as far as Revit allows.
        g.Maximize3DExtents();
    }

    #endregion

    #region Reference Plane

    public static Plane GetPlane(ReferencePlane rp)
    {
        return rp.GetPlane();
    }

    public static Reference GetReference(ReferencePlane rp)
    {
        return rp.GetReference();
    }

    #endregion

    #region Level

    public static Reference GetLevelPlaneReference(Level l)
    {
        return l.GetPlaneReference();
    }

    #endregion

    #endregion

    #region BoundarySegment

    public static Curve GetBoundaryCurve(BoundarySegment bs)
    {
        return bs.GetCurve();
    }

    public static Element GetBoundaryElement(Document doc, BoundarySegment bs)
    {
        // Resolves the element that forms this boundary segment in the given document.
        return doc.GetElement(bs.ElementId);
    }

    #endregion
}
