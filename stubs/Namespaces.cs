// Stand-in for the Revit API (RevitAPI.dll): the rooms of Autodesk.Revit.DB.Architecture, and one small
// type for each namespace that the library imports and uses nothing from. Not Autodesk's code.
namespace Autodesk.Revit.DB.Architecture
{
    public class Room : Element
    {
    }

    public class RoomTag : Element
    {
        public Room Room { get; internal set; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    /// <summary>Thrown by the stand-in when a call cannot be made in the document's state.</summary>
    public class InvalidOperationException : System.Exception
    {
        public InvalidOperationException(string message) : base(message)
        {
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public enum DuctSystemType { UndefinedSystemType }
}
