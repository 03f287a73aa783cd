using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitUtils;

namespace Example
{
    /// <summary>
    /// Does what an add-in does: sets the active application, then calls the library.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            string samples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples");
            string families = Path.Combine(samples, "families");
            string door = Path.Combine(families, "Door.rfa");

            UIApplication uiApp = new UIApplication(new Application());
            uiApp.OpenAndActivateDocument(Path.Combine(samples, "Office.rvt"));
            RevitTools.RevitUIApp = uiApp;

            Family loaded = FamilyTools.LoadFamily(door);
            Console.WriteLine("Loaded: " + loaded.Name);

            foreach (MyFamily family in FamilyTools.GetFamiliesFromFolder(families))
            {
                Console.WriteLine(family.FamilyName + (family is LoadedFamily ? ": loaded" : ": not loaded"));
            }

            Document familyDocument = RevitTools.RevitApp.OpenDocumentFile(door);
            FamilyParametersTable table = FamilyTools.GetParameterTable(door, familyDocument);
            Console.WriteLine(string.Join(" | ", table.Title));
            for (int i = 0; i < table.DataCount; i++)
            {
                Console.WriteLine(string.Join(" | ", table[i]));
            }
        }
    }
}
