// Stand-in for the Revit API (RevitAPI.dll): points, curves, planes and transforms, computed plainly
// from their input. Not Autodesk's code; only what the library calls.
using System;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(XYZ a, double d) => new XYZ(a.X * d, a.Y * d, a.Z * d);

        internal XYZ Cross(XYZ b) => new XYZ(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
        internal double Dot(XYZ b) => X * b.X + Y * b.Y + Z * b.Z;
        internal XYZ Normalize() => this * (1 / Math.Sqrt(Dot(this)));
    }

    public class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }
        public double V { get; }
    }

    public class Plane
    {
        public XYZ Origin { get; private set; }
        public XYZ XVec { get; private set; }
        public XYZ YVec { get; private set; }
        public XYZ Normal => XVec.Cross(YVec);

        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY)
        {
            return new Plane { Origin = origin, XVec = basisX, YVec = basisY };
        }
    }

    /// <summary>A point and the element it lies on, where there is one.</summary>
    public class Reference
    {
        internal Reference(ElementId elementId, XYZ globalPoint)
        {
            ElementId = elementId;
            GlobalPoint = globalPoint;
        }

        public ElementId ElementId { get; }
        public XYZ GlobalPoint { get; }
    }

    public class Transform
    {
        private XYZ basisX = new XYZ(1, 0, 0), basisY = new XYZ(0, 1, 0), basisZ = new XYZ(0, 0, 1);
        private XYZ origin = new XYZ(0, 0, 0);

        public XYZ OfPoint(XYZ p) => origin + OfVector(p);

        private XYZ OfVector(XYZ v) => basisX * v.X + basisY * v.Y + basisZ * v.Z;

        public static Transform CreateTranslation(XYZ vector)
        {
            return new Transform { origin = vector };
        }

        public static Transform CreateRotation(XYZ axis, double angle)
        {
            // Rodrigues' rotation of each basis vector about the unit axis.
            XYZ k = axis.Normalize();
            Func<XYZ, XYZ> turn = v => v * Math.Cos(angle) + k.Cross(v) * Math.Sin(angle) + k * (k.Dot(v) * (1 - Math.Cos(angle)));
            return new Transform { basisX = turn(new XYZ(1, 0, 0)), basisY = turn(new XYZ(0, 1, 0)), basisZ = turn(new XYZ(0, 0, 1)) };
        }

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            Transform t = CreateRotation(axis, angle);
            t.origin = origin - t.OfVector(origin);
            return t;
        }
    }

    public abstract class Curve
    {
        /// <summary>The two ends first, then any other point that fixes the curve.</summary>
        internal XYZ[] Points;

        public XYZ GetEndPoint(int index) => Points[index];

        public Reference GetEndPointReference(int index) => new Reference(null, GetEndPoint(index));

        public Curve CreateTransformed(Transform transform)
        {
            Curve moved = (Curve)MemberwiseClone();
            moved.Points = Points.Select(transform.OfPoint).ToArray();
            return moved;
        }
    }

    public class Line : Curve
    {
        public bool IsBound { get; private set; }
        public XYZ Direction => (Points[1] - Points[0]).Normalize();

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            return new Line { Points = new[] { endpoint1, endpoint2 }, IsBound = true };
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            return new Line { Points = new[] { origin, origin + direction } };
        }
    }

    public class Arc : Curve
    {
        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
        {
            return Create(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);
        }

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            Func<double, XYZ> at = a => center + xAxis * (radius * Math.Cos(a)) + yAxis * (radius * Math.Sin(a));
            return new Arc { Points = new[] { at(startAngle), at(endAngle), center } };
        }

        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            return new Arc { Points = new[] { end0, end1, pointOnArc } };
        }
    }

    public class Edge
    {
        private readonly Curve curve;

        public Edge(Curve curve)
        {
            this.curve = curve;
        }

        public Reference GetEndPointReference(int index) => curve.GetEndPointReference(index);
    }

    public class PlanarFace
    {
        public PlanarFace(XYZ faceNormal)
        {
            FaceNormal = faceNormal;
        }

        public XYZ FaceNormal { get; }
    }

    public class GeometryElement
    {
    }

    public class BoundarySegment
    {
        private readonly Curve curve;

        public BoundarySegment(ElementId elementId, Curve curve)
        {
            ElementId = elementId;
            this.curve = curve;
        }

        public ElementId ElementId { get; }

        public Curve GetCurve() => curve;
    }
}
