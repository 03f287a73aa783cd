using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitUtils;
using Xunit;

// RevitTools keeps the active application in static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RevitUtils.Tests
{
    /// <summary>
    /// Writes stand-in document files into a folder of its own and opens a project as an add-in does.
    /// </summary>
    public abstract class AddInTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "RevitUtils.Tests", Guid.NewGuid().ToString("N"));

        protected AddInTest()
        {
            Directory.CreateDirectory(Folder);
        }

        protected string Write(string name, params string[] lines)
        {
            string path = Path.Combine(Folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>Opens the project and makes it the add-in's active document.</summary>
        protected Document Open(params string[] projectLines)
        {
            UIApplication uiApp = new UIApplication(new Application());
            uiApp.OpenAndActivateDocument(Write("Project.rvt", projectLines));
            RevitTools.RevitUIApp = uiApp;
            return RevitTools.RevitDoc;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
