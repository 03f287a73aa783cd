/*
 * Answers Revit when a family being loaded already exists; the load goes on in both cases.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace RevitUtils
{
    /// <summary>
    /// 族选择项
    /// </summary>
    public class MyFamilyLoadOptions : IFamilyLoadOptions
    {
        public bool OnFamilyFound(
          bool familyInUse,
          out bool overwriteParameterValues)
        {
            // A family already in the project keeps its existing parameter values.
            overwriteParameterValues = false;
            return true;
        }

        public bool OnSharedFamilyFound(
          Family sharedFamily,
          bool familyInUse,
          out FamilySource source,
          out bool overwriteParameterValues
        )
        {
            // For a shared family the project's copy is used as the source and its parameter
            // values are overwritten.
            overwriteParameterValues = true;
            source = FamilySource.Project;
            return true;
        }
    }
}
