// Stand-in for the Revit API (RevitAPI.dll and RevitAPIUI.dll): the application, the active document,
// the selection and dialogs, without any window. Not Autodesk's code; only what the library calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        /// <summary>The running release as digits.</summary>
        public string VersionNumber { get; set; } = "2020";

        /// <summary>The documents opened and not yet closed.</summary>
        public List<Document> Documents { get; } = new List<Document>();

        public Document OpenDocumentFile(string fileName)
        {
            RefuseWhileModifiable();
            Document document = Document.Read(fileName);
            document.Application = this;
            Documents.Add(document);
            return document;
        }

        /// <summary>No document is opened or closed while a transaction is open in any of them.</summary>
        internal void RefuseWhileModifiable()
        {
            if (Documents.Any(d => d.IsModifiable))
            {
                throw new Exceptions.InvalidOperationException("A document cannot be opened or closed while a transaction is open.");
            }
        }
    }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.UI.Selection;

    public enum Result { Succeeded, Failed, Cancelled }

    public class UIApplication
    {
        public UIApplication(ApplicationServices.Application application)
        {
            Application = application;
        }

        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; private set; }

        public UIDocument OpenAndActivateDocument(string fileName)
        {
            ActiveUIDocument = new UIDocument(Application.OpenDocumentFile(fileName));
            return ActiveUIDocument;
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();

        /// <summary>Places one instance of the symbol, as one click of the user would.</summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            Document.Add(new FamilyInstance { Name = familySymbol.Name, Symbol = familySymbol, TypeId = familySymbol.Id });
        }
    }

    /// <summary>Writes "title: text" to standard output in place of a dialog.</summary>
    public class TaskDialog
    {
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine(title + ": " + mainInstruction);
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private List<ElementId> ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() => new List<ElementId>(ids);

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            ids = new List<ElementId>(elementIds);
        }
    }
}
