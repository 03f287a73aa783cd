/*
 * Represents a family already loaded in the active document, tied to its rfa file; FamilyName
 * reads the loaded Family's name, so the family passed in must not be null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
using System.Windows;
using Autodesk.Revit.Exceptions;

namespace RevitUtils
{
    /// <summary>
    /// 已在项目文件中已加载的族
    /// </summary>
    public class LoadedFamily : MyFamily
    {
        public override string FamilyName{
            get{
                return Family.Name;
            }
        }

        public LoadedFamily(Family loadedFamily, string familyFile)
            : base(familyFile)
        {
            Family = loadedFamily;
        }
    }
}
