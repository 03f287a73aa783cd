/*
 * Pairs a view with its name for display in lists.
 */
using Autodesk.Revit.DB;

namespace RevitUtils
{
    public class MyViewData
    {
        public string Name { get; set; }
        public Autodesk.Revit.DB.View Value { get; set; } 
    }
}
