// Stand-in for the Revit API (RevitAPI.dll): elements kept in a document, with the plain behaviour
// that the library's callers see. Not Autodesk's code; only what the library calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; }

        public override bool Equals(object obj) => (obj as ElementId)?.IntegerValue == IntegerValue;

        public override int GetHashCode() => IntegerValue;
    }

    public class Element
    {
        internal ElementId TypeId = new ElementId(-1);
        internal List<Parameter> Parameters = new List<Parameter>();

        public ElementId Id { get; internal set; }
        public string UniqueId { get; internal set; }
        public Document Document { get; internal set; }
        public string Name { get; set; }
        public ElementId LevelId { get; internal set; } = new ElementId(-1);

        public ElementId GetTypeId() => TypeId;

        public void ChangeTypeId(ElementId typeId)
        {
            TypeId = typeId;
        }

        public Parameter LookupParameter(string name) => Parameters.FirstOrDefault(p => p.Definition.Name == name);

        public bool IsHidden(View view) => view.Hidden.Contains(Id);
    }

    public class ElementSet : IEnumerable
    {
        private readonly List<Element> elements = new List<Element>();

        public bool Insert(Element element)
        {
            elements.Add(element);
            return true;
        }

        public IEnumerator GetEnumerator() => elements.GetEnumerator();
    }

    public class LinkElementId
    {
        public LinkElementId(ElementId hostElementId)
        {
            HostElementId = hostElementId;
        }

        public ElementId HostElementId { get; }
    }

    public enum UnitType { UT_Length }

    public enum DisplayUnitType { DUT_DECIMAL_FEET, DUT_MILLIMETERS }

    public class FormatOptions
    {
        public DisplayUnitType DisplayUnits { get; set; }
    }

    public class Units
    {
        internal readonly Dictionary<UnitType, FormatOptions> Options = new Dictionary<UnitType, FormatOptions>();

        public FormatOptions GetFormatOptions(UnitType unitType)
        {
            FormatOptions options;
            return Options.TryGetValue(unitType, out options) ? options : new FormatOptions();
        }
    }

    public class Level : Element
    {
        public double Elevation { get; internal set; }

        public static Level Create(Document document, double elevation)
        {
            return document.Add(new Level { Elevation = elevation });
        }

        public Reference GetPlaneReference() => new Reference(Id, new XYZ(0, 0, Elevation));
    }

    public enum ViewFamily { ThreeDimensional, FloorPlan, CeilingPlan }

    public enum ViewPlanType { FloorPlan, CeilingPlan }

    public class ViewFamilyType : Element
    {
        public ViewFamily ViewFamily { get; internal set; }
    }

    public class View : Element
    {
        internal readonly HashSet<ElementId> Hidden = new HashSet<ElementId>();

        public bool CanBePrinted { get; internal set; }

        public void HideElements(ICollection<ElementId> elementIdSet)
        {
            Hidden.UnionWith(elementIdSet);
        }

        public void UnhideElements(ICollection<ElementId> elementIdSet)
        {
            Hidden.ExceptWith(elementIdSet);
        }
    }

    public class View3D : View
    {
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            return document.Add(new View3D { TypeId = viewFamilyTypeId, CanBePrinted = true });
        }
    }

    public class ViewPlan : View
    {
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            return document.Add(new ViewPlan { TypeId = viewFamilyTypeId, LevelId = levelId, CanBePrinted = true });
        }
    }

    public class WallType : Element
    {
    }

    public class Wall : Element
    {
        internal Curve Curve;
        internal double Height, Offset;

        public static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            return document.Add(new Wall { Curve = curve, TypeId = wallTypeId, LevelId = levelId, Height = height, Offset = offset });
        }

        public static Wall Create(Document document, Curve curve, ElementId levelId, bool structural)
        {
            return document.Add(new Wall { Curve = curve, TypeId = document.First<WallType>().Id, LevelId = levelId });
        }
    }

    public class GridType : Element
    {
    }

    public class Grid : Element
    {
        public Curve Curve { get; private set; }

        /// <summary>The elevations the grid spans, set by Maximize3DExtents.</summary>
        public double BottomElevation { get; private set; }
        public double TopElevation { get; private set; }

        public static Grid Create(Document document, Line line) => Create(document, (Curve)line);

        public static Grid Create(Document document, Arc arc) => Create(document, (Curve)arc);

        private static Grid Create(Document document, Curve curve)
        {
            return document.Add(new Grid { Curve = curve, TypeId = document.First<GridType>().Id });
        }

        public void Maximize3DExtents()
        {
            List<double> elevations = Document.Elements.OfType<Level>().Select(l => l.Elevation).ToList();
            BottomElevation = elevations.Min();
            TopElevation = elevations.Max();
        }
    }

    public class SketchPlane : Element
    {
        private Plane plane;

        public static SketchPlane Create(Document document, Plane plane)
        {
            return document.Add(new SketchPlane { plane = plane });
        }

        public Plane GetPlane() => plane;
    }

    public class ReferencePlane : Element
    {
        internal Plane Plane;

        public Plane GetPlane() => Plane;

        public Reference GetReference() => new Reference(Id, Plane.Origin);
    }

    public class Family : Element
    {
        internal readonly HashSet<ElementId> SymbolIds = new HashSet<ElementId>();

        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(SymbolIds);
    }

    public class FamilySymbol : Element
    {
        public Family Family { get; internal set; }

        public IList<Parameter> ParametersMap => Parameters;
    }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol { get; internal set; }
    }
}
