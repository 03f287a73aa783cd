// Stand-in for the Revit API (RevitAPI.dll): documents read from the stand-in's text files, family
// loading, transactions and element collectors. Not Autodesk's code; only what the library calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        internal readonly List<Element> Elements = new List<Element>();
        internal readonly Units Units = new Units();
        private int lastId;

        internal Document(string pathName)
        {
            PathName = pathName;
            IsFamilyDocument = Path.GetExtension(pathName).Equals(".rfa", StringComparison.OrdinalIgnoreCase);
            FamilyManager = IsFamilyDocument ? new FamilyManager() : null;
            Create = new Creation.Document(this);
        }

        public string PathName { get; }
        public bool IsFamilyDocument { get; }
        internal ApplicationServices.Application Application { get; set; }
        /// <summary>True while a transaction is open in this document.</summary>
        internal bool IsModifiable { get; set; }
        public FamilyManager FamilyManager { get; }
        public Creation.Document Create { get; }

        private string FamilyName => Path.GetFileNameWithoutExtension(PathName);

        internal T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(++lastId);
            element.UniqueId = Guid.NewGuid().ToString();
            element.Document = this;
            Elements.Add(element);
            return element;
        }

        internal T First<T>() where T : Element => Elements.OfType<T>().First();

        /// <summary>The element of that name, made as a plain element when the document has none.</summary>
        internal Element ElementNamed(string name) => Elements.FirstOrDefault(e => e.Name == name) ?? Add(new Element { Name = name });

        public Units GetUnits() => Units;

        public Element GetElement(ElementId id) => Elements.FirstOrDefault(e => e.Id.Equals(id));

        public Element GetElement(string uniqueId) => Elements.FirstOrDefault(e => e.UniqueId == uniqueId);

        public ICollection<ElementId> Delete(ElementId elementId) => Delete(new List<ElementId> { elementId });

        /// <summary>Deletes the elements and those that stand on a deleted level.</summary>
        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            List<Element> deleted = Elements.Where(e => elementIds.Contains(e.Id) || elementIds.Contains(e.LevelId)).ToList();
            Elements.RemoveAll(deleted.Contains);
            return deleted.Select(e => e.Id).ToList();
        }

        /// <summary>Closes the document in its application; the stand-in never writes a file back.</summary>
        public void Close(bool saveModified)
        {
            Application.RefuseWhileModifiable();
            Application.Documents.Remove(this);
        }

        #region Loading families

        private Family FamilyNamed(string name) => Elements.OfType<Family>().FirstOrDefault(f => f.Name == name);

        public bool LoadFamily(string filename)
        {
            Family family;
            return LoadFamily(filename, out family);
        }

        public bool LoadFamily(string filename, out Family family)
        {
            Document familyDocument = Read(filename);
            family = null;
            if (FamilyNamed(familyDocument.FamilyName) != null)
            {
                return false;
            }
            family = familyDocument.LoadInto(this, null, false);
            return true;
        }

        /// <summary>Loads this family document into the given document; a family of that name already
        /// there is returned as it is.</summary>
        public Family LoadFamily(Document document)
        {
            return document.FamilyNamed(FamilyName) ?? LoadInto(document, null, false);
        }

        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family)
        {
            Document familyDocument = Read(filename);
            family = FamilyNamed(familyDocument.FamilyName);
            if (family == null)
            {
                family = familyDocument.LoadInto(this, null, false);
                return true;
            }
            Family found = family;
            bool inUse = Elements.OfType<FamilyInstance>().Any(i => i.Symbol.Family == found);
            bool overwrite;
            if (!familyLoadOptions.OnFamilyFound(inUse, out overwrite))
            {
                family = null;
                return false;
            }
            familyDocument.LoadInto(this, family, overwrite);
            return true;
        }

        /// <summary>Adds a symbol per family type the target lacks, and with overwrite puts this file's
        /// values into the types it has.</summary>
        private Family LoadInto(Document target, Family family, bool overwrite)
        {
            family = family ?? target.Add(new Family { Name = FamilyName });
            foreach (FamilyType type in FamilyManager.Types)
            {
                FamilySymbol symbol = family.SymbolIds.Select(target.GetElement).OfType<FamilySymbol>().FirstOrDefault(s => s.Name == type.Name);
                if (symbol != null && !overwrite)
                {
                    continue;
                }
                if (symbol == null)
                {
                    symbol = target.Add(new FamilySymbol { Name = type.Name, Family = family });
                    family.SymbolIds.Add(symbol.Id);
                }
                symbol.Parameters = FamilyManager.Parameters.Select(p => new Parameter(p.Definition, p.StorageType, type.Text(p), target)).ToList();
            }
            return family;
        }

        #endregion

        #region Reading the stand-in's document files

        private static readonly Regex Entry = new Regex(@"^(\w+): (.*)$");

        /// <summary>The entries of a document file: the kind and its fields. Other lines are skipped.</summary>
        internal static IEnumerable<string[]> Entries(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                Match m = Entry.Match(line);
                if (m.Success)
                {
                    yield return new[] { m.Groups[1].Value }.Concat(m.Groups[2].Value.Split(';').Select(f => f.Trim())).ToArray();
                }
            }
        }

        private static T Parse<T>(string text) => (T)Enum.Parse(typeof(T), text);

        internal static Document Read(string path)
        {
            Document doc = new Document(Path.GetFullPath(path));
            List<string[]> associated = new List<string[]>(), nested = new List<string[]>();
            foreach (string[] f in Entries(path))
            {
                switch (f[0])
                {
                    case "Units":
                        doc.Units.Options[Parse<UnitType>(f[1])] = new FormatOptions { DisplayUnits = Parse<DisplayUnitType>(f[2]) };
                        break;
                    case "Level":
                        doc.Add(new Level { Name = f[1], Elevation = double.Parse(f[2], CultureInfo.InvariantCulture) });
                        break;
                    case "ViewFamilyType":
                        doc.Add(new ViewFamilyType { Name = f[1], ViewFamily = Parse<ViewFamily>(f[2]) });
                        break;
                    case "WallType":
                        doc.Add(new WallType { Name = f[1] });
                        break;
                    case "GridType":
                        doc.Add(new GridType { Name = f[1] });
                        break;
                    case "Room":
                        doc.Add(new Architecture.Room { Name = f[1] });
                        break;
                    case "View":
                        doc.Add(new View { Name = f[1], CanBePrinted = bool.Parse(f[2]) });
                        break;
                    case "Parameter":
                        doc.FamilyManager.Parameters.Add(new FamilyParameter(new Definition(f[1], Parse<BuiltInParameterGroup>(f[3])), Parse<StorageType>(f[2])));
                        break;
                    case "Type":
                        FamilyType type = new FamilyType(doc, f[1]);
                        foreach (string[] pair in f.Skip(2).Select(v => v.Split(new[] { '=' }, 2)))
                        {
                            FamilyParameter parameter = doc.FamilyManager.Parameters.First(p => p.Definition.Name == pair[0]);
                            type.Values[parameter] = pair[1];
                            if (parameter.StorageType == StorageType.ElementId)
                            {
                                doc.ElementNamed(pair[1]);
                            }
                        }
                        doc.FamilyManager.Types.Add(type);
                        break;
                    case "Associated":
                        associated.Add(f);
                        break;
                    case "Nested":
                        nested.Add(f);
                        break;
                }
            }
            if (doc.IsFamilyDocument && doc.FamilyManager.Types.Count == 0)
            {
                doc.FamilyManager.Types.Add(new FamilyType(doc, " "));
            }
            foreach (string[] f in associated)
            {
                FamilyParameter parameter = doc.FamilyManager.Parameters.First(p => p.Definition.Name == f[1]);
                string value = doc.FamilyManager.Types[0].Text(parameter);
                parameter.AssociatedParameters.Add(new Parameter(new Definition(f[2], parameter.Definition.ParameterGroup), parameter.StorageType, value, doc));
            }
            foreach (string[] f in nested)
            {
                doc.LoadFamily(Path.Combine(Path.GetDirectoryName(doc.PathName), f[1]));
            }
            return doc;
        }

        #endregion
    }

    public class BasicFileInfo
    {
        public string SavedInVersion { get; private set; }

        /// <summary>Reads only the SavedInVersion line; null when the file has none.</summary>
        public static BasicFileInfo Extract(string file)
        {
            return new BasicFileInfo { SavedInVersion = Document.Entries(file).Where(f => f[0] == "SavedInVersion").Select(f => f[1]).FirstOrDefault() };
        }
    }

    public enum TransactionStatus { Uninitialized, Started, Committed, RolledBack }

    /// <summary>Start notes the document's elements; RollBack, or Dispose without Commit, puts them back.
    /// One transaction at a time is open in a document.</summary>
    public class Transaction : IDisposable
    {
        private readonly Document document;
        private List<Element> noted;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public Transaction(Document document, string name)
        {
            this.document = document;
        }

        public TransactionStatus GetStatus() => status;

        public void Start()
        {
            if (document == null)
            {
                throw new Exceptions.InvalidOperationException("A transaction needs a document to start.");
            }
            if (document.IsModifiable)
            {
                throw new Exceptions.InvalidOperationException("Another transaction is open in the document.");
            }
            noted = new List<Element>(document.Elements);
            document.IsModifiable = true;
            status = TransactionStatus.Started;
        }

        public void Commit()
        {
            End(TransactionStatus.Committed);
        }

        public void RollBack()
        {
            End(TransactionStatus.RolledBack);
            document.Elements.Clear();
            document.Elements.AddRange(noted);
        }

        private void End(TransactionStatus ended)
        {
            if (status != TransactionStatus.Started)
            {
                throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            }
            document.IsModifiable = false;
            status = ended;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started)
            {
                RollBack();
            }
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document document;
        private Type type = typeof(Element);

        public FilteredElementCollector(Document document)
        {
            this.document = document;
        }

        public FilteredElementCollector OfClass(Type type)
        {
            this.type = type;
            return this;
        }

        public IEnumerator<Element> GetElementIterator() => GetEnumerator();

        public IEnumerator<Element> GetEnumerator() => document.Elements.Where(type.IsInstanceOfType).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;

    /// <summary>Creates elements in its document.</summary>
    public class Document
    {
        private readonly DB.Document document;

        internal Document(DB.Document document)
        {
            this.document = document;
        }

        public RoomTag NewRoomTag(LinkElementId roomId, UV point, ElementId viewId)
        {
            return document.Add(new RoomTag { Room = document.GetElement(roomId.HostElementId) as Room });
        }

        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView)
        {
            Plane plane = Plane.CreateByOriginAndBasis(bubbleEnd, (freeEnd - bubbleEnd).Normalize(), cutVec.Normalize());
            return document.Add(new ReferencePlane { Plane = plane });
        }
    }

    /// <summary>The creation side of the application; the library takes it and uses none of it.</summary>
    public class Application
    {
    }
}
