/*
 * Checks the family helpers of FamilyTools, VerTools and RevitTools against project and family
 * files written as text lines into the per-test folder. Most tests call Open first, which points
 * RevitTools at a new application whose active document is that project, so helpers given only a
 * file path act on it. A file must be written before it is loaded, opened or named by a Nested
 * line, because it is read from disk. Tests that check dialogs redirect Console output before
 * acting, since TaskDialog.Show writes "title: text" lines there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitUtils;
using Xunit;

namespace RevitUtils.Tests
{
    /// <summary>
    /// Each instance gets a fresh Guid folder from AddInTest, so fixed names such as Door.rfa never
    /// collide between tests.
    /// </summary>
    public class FamilyToolsTests : AddInTest
    {
        /// <summary>
        /// Reused across tests and sometimes rewritten within one; File.WriteAllLines replaces the
        /// file, so the last lines written are the ones read.
        /// </summary>
        private const string Door = "Door.rfa";

        /// <summary>A family file with a parameter of each storage type, a blank-named type and missing values.</summary>
        private string WriteDoor()
        {
            // Parameter lines give name, storage type and group; Type lines give a name followed
            // by Key=Value pairs. LoadsFamilyFiles expects the blank-named type as an empty
            // string, while GetFamilySymbolsFromFamily and the parameter table leave it out.
            return Write(Door,
                "Parameter: Mark; String; PG_IDENTITY_DATA",
                "Parameter: Width; Double; PG_GEOMETRY",
                "Parameter: Height; Double; PG_GEOMETRY",
                "Parameter: Material; ElementId; PG_MATERIALS",
                "Parameter: Panels; Integer; PG_CONSTRAINTS",
                "Type: 900 x 2100; Mark=D1; Width=900; Height=2100; Material=Oak; Panels=1",
                "Type:  ; Mark=X",
                "Type: 1800 x 2100; Mark=D2; Width=1800; Height=2100");
        }

        /// <summary>
        /// Elevations are cast to int so the result compares with a plain int array; the order is
        /// the collector's.
        /// </summary>
        private static IEnumerable<int> Levels(Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().Select(l => (int)l.Elevation);
        }

        [Fact]
        public void DoTransactionCommitsOrRollsBackAndShowsErrors()
        {
            Document doc = Open("Level: Level 1; 0");
            StringWriter output = new StringWriter();
            Console.SetOut(output);

            // Committed under the given name, so level 1 stays.
            RevitTools.DoTransaction(() => Level.Create(doc, 1), "Add level");
            // With false the change is not kept: level 2 is absent at the end and nothing is
            // printed.
            RevitTools.DoTransaction(() => Level.Create(doc, 2), false);
            // The exception does not propagate; level 3 is gone afterwards and the message is
            // shown as "Error: No room here".
            RevitTools.DoTransaction(() => { Level.Create(doc, 3); throw new ArgumentException("No room here"); });
            // The outer transaction is started and never committed; the nested DoTransaction
            // reports that another transaction is open, and level 4 is absent afterwards.
            using (Transaction open = new Transaction(doc, "Open"))
            {
                open.Start();
                RevitTools.DoTransaction(() => Level.Create(doc, 4));
            }
            RevitTools.ShowMessageBox("Saved");

            // Only the project's level at 0 and the committed level 1 remain.
            Assert.Equal(new[] { 0, 1 }, Levels(doc));
            Assert.Equal("Error: No room here" + Environment.NewLine + "Error: Another transaction is open in the document." + Environment.NewLine
                + "Information: Saved" + Environment.NewLine, output.ToString());
        }

        [Fact]
        public void LoadsFamilyFiles()
        {
            Document doc = Open();
            // The family takes its name from the file name without the extension.
            Family door = FamilyTools.LoadFamily(WriteDoor());
            Family found;

            Assert.Equal("Door", door.Name);
            // Types come back in file order, the blank one as an empty name.
            Assert.Equal(new[] { "900 x 2100", "", "1800 x 2100" }, VerTools.GetFamilySymbols(door).Select(s => s.Name));
            // SavedInVersion 2020 matches the application's VersionNumber of 2020, so loading
            // succeeds.
            Assert.Equal(Result.Succeeded, FamilyTools.ExcecuteLoadFamily(Write("Window.rfa", "SavedInVersion: Autodesk Revit 2020")));
            Assert.True(FamilyTools.GetLoadedFamilyByRfaFile("Window.rfa", out found));
            // A file saved in 2021, later than the running 2020, gives Cancelled and is not
            // loaded.
            Assert.Equal(Result.Cancelled, FamilyTools.ExcecuteLoadFamily(Write("Sofa.rfa", "SavedInVersion: Autodesk Revit 2021")));
            Assert.False(FamilyTools.GetLoadedFamilyByRfaFile("Sofa.rfa", out found));
            // A path that does not exist yields Failed rather than an exception.
            Assert.Equal(Result.Failed, FamilyTools.ExcecuteLoadFamily(Path.Combine(Folder, "Missing.rfa")));
            // A file with no SavedInVersion line still loads.
            Assert.Equal("Table", FamilyTools.LoadFamilyFromRfaFile(Write("Table.rfa")).Name);
            // An .rvt path is not loaded as a family and gives null.
            Assert.Null(FamilyTools.LoadFamilyFromRfaFile(Write("Other.rvt")));
            // None of the loads above leaves a family document open in the application.
            Assert.Equal(new[] { doc }, RevitTools.RevitApp.Documents);
            Document chair = RevitTools.RevitApp.OpenDocumentFile(Write("Chair.rfa"));
            // GetMyFamilyFromFile matches by bare file name and returns the very family that
            // LoadFamily(chair, doc) put into the project.
            Assert.Same(FamilyTools.LoadFamily(chair, doc), FamilyTools.GetMyFamilyFromFile("Chair.rfa").Family);
            bool ran = false;
            // ExecuteCommand runs the action and reports Succeeded.
            Assert.Equal(Result.Succeeded, FamilyTools.ExecuteCommand(doc, () => ran = true));
            Assert.True(ran);
        }

        [Fact]
        public void GetVersionReadsTheYearOrGivesZero()
        {
            // The year comes from the SavedInVersion line; a file without that line and a missing
            // file both give 0.
            Assert.Equal(2019, FamilyTools.GetVersion(Write("Old.rfa", "SavedInVersion: Autodesk Revit 2019")));
            Assert.Equal(0, FamilyTools.GetVersion(Write("None.rfa", "Type: T1")));
            Assert.Equal(0, FamilyTools.GetVersion(Path.Combine(Folder, "Missing.rfa")));
        }

        // A loaded family is matched ignoring case and spaces; the rest are unloaded.
        [Fact]
        public void FindsLoadedAndUnloadedFamiliesOfAFolder()
        {
            Document doc = Open("Level: Level 1; 0");
            // This file differs from DOOR A.rfa below only in case and spaces, so it counts as
            // loaded.
            string door = Write(" door a .rfa", "Type: D1");
            string window = Write("Window.rfa", "Type: W1");
            // Not an .rfa file, so it is left out of the three results.
            Write("Notes.txt", "Type: N1");
            Family loaded;
            // Loaded straight through the document, not through FamilyTools.
            doc.LoadFamily(Write("DOOR A.rfa", "Type: D1"), out loaded);

            // Keys are the full paths returned by Write, distinct for all three files, so
            // ToDictionary meets no duplicate.
            var families = FamilyTools.GetFamiliesFromFolder(Folder).ToDictionary(f => f.FamilyRfaFile);

            // The three are " door a .rfa", "Window.rfa" and "DOOR A.rfa" itself.
            Assert.Equal(3, families.Count);
            Assert.IsType<LoadedFamily>(families[door]);
            Assert.Same(loaded, families[door].Family);
            // FamilyName of a loaded entry is the loaded family's name, not the file's.
            Assert.Equal("DOOR A", families[door].FamilyName);
            Assert.IsType<UnloadedFamily>(families[window]);
            Assert.Equal("Window", families[window].FamilyName);
            Assert.IsType<UnloadedFamily>(FamilyTools.GetMyFamilyFromFile(window));
            Assert.IsType<LoadedFamily>(FamilyTools.GetMyFamilyFromFile(door));
        }

        [Fact]
        public void OpensAndClosesTheFamilyDocument()
        {
            Open();
            // The door file is not loaded into the project; its family document is opened from the
            // path.
            MyFamily family = FamilyTools.GetMyFamilyFromFile(WriteDoor());

            family.OpenDocument();
            // Kept before closing so the closed document can still be checked against the
            // application's list.
            Document familyDoc = family.FamilyDocument;
            Assert.True(family.IsOpenedDocument);
            Assert.True(familyDoc.IsFamilyDocument);
            // Closing removes the document from Application.Documents as well as clearing
            // IsOpenedDocument.
            family.CloseDocument();
            Assert.False(family.IsOpenedDocument);
            Assert.DoesNotContain(familyDoc, RevitTools.RevitApp.Documents);
        }

        [Fact]
        public void ReadsViewsAndNestedTypesOfAFamilyDocument()
        {
            Open();
            // Written before the family document is opened so its Nested line can be read.
            Write("Handle.rfa", "Type: Lever", "Type: Knob");
            Document familyDoc = RevitTools.RevitApp.OpenDocumentFile(Write(Door, "View: Front; true", "View: Draft; false", "Nested: Handle.rfa"));
            IEnumerable<View> views;

            // The flag on each View line decides which views are returned; Draft, marked false, is
            // left out, and the out value holds the same views.
            Assert.Equal(new[] { "Front" }, FamilyTools.GetViewsFromFamilyDocument(familyDoc, out views).Select(v => v.Name));
            Assert.Equal(new[] { "Front" }, views.Select(v => v.Name));
            // Nested types come back in the order of the nested file.
            Assert.Equal(new[] { "Lever", "Knob" }, FamilyTools.GetFamilySymbolFromFamilyDocument(familyDoc).Select(s => s.Name));
        }

        // Columns by group, blank-named types skipped, empty cells for missing values.
        [Fact]
        public void BuildsTheParameterTable()
        {
            Open();
            string file = WriteDoor();
            // Both the file path and its opened family document are passed.
            FamilyParametersTable table = FamilyTools.GetParameterTable(file, RevitTools.RevitApp.OpenDocumentFile(file));

            // The first column is a fixed header string, then parameter names grouped: Panels
            // (PG_CONSTRAINTS), Width and Height (PG_GEOMETRY, in file order), Material, Mark.
            Assert.Equal(new[] { "族类型", "Panels", "Width", "Height", "Material", "Mark" }, table.Title);
            // The blank-named type gives no row, leaving two.
            Assert.Equal(2, table.DataCount);
            Assert.Equal(new[] { "900 x 2100", "1", "900", "2100", "Oak", "D1" }, table[0]);
            // D2 sets neither Panels nor Material, so both cells are empty strings.
            Assert.Equal(new[] { "1800 x 2100", "", "1800", "2100", "", "D2" }, table[1]);
        }

        [Fact]
        public void NamesALoneTypeAfterTheFile()
        {
            Open();
            // No Type line, so the family has a single type named after the file.
            string file = Write("Lamp.rfa", "Parameter: Mark; String; PG_IDENTITY_DATA");

            List<string[]> rows = FamilyTools.GetParameter(file, RevitTools.RevitApp.OpenDocumentFile(file));

            // Here the unset Mark cell is null, unlike the empty strings of GetParameterTable.
            Assert.Equal(new[] { "Lamp", null }, rows[1]);
        }

        // Sorted by group name, then by parameter name.
        [Fact]
        public void ReadsTheParametersOfALoadedType()
        {
            Open();
            // Looked up by exact type name in the family loaded from WriteDoor.
            FamilySymbol type = FamilyTools.GetFamilySymbolFromFamily("900 x 2100", FamilyTools.LoadFamily(WriteDoor()));

            ParaSet set = FamilyTools.GetParametersFromFamilySymbol(type);
            // Sorting relies on the parameter items' own comparison, which orders by group then
            // name.
            set.List.Sort();

            // Values are display strings: doubles print without decimals and the ElementId
            // material as the material's name.
            Assert.Equal(new[] { "PG_CONSTRAINTS Panels 1", "PG_GEOMETRY Height 2100", "PG_GEOMETRY Width 900", "PG_IDENTITY_DATA Mark D1", "PG_MATERIALS Material Oak" },
                set.List.Select(p => p.Group + " " + p.Key + " " + p.Value));

            // A type of a family document names elements of that document.
            Write("Handle.rfa", "Parameter: Material; ElementId; PG_MATERIALS", "Type: Lever; Material=Brass");
            // Handle.rfa is written first so the Nested line can be resolved when the cabinet
            // opens.
            Document familyDoc = RevitTools.RevitApp.OpenDocumentFile(Write("Cabinet.rfa", "Nested: Handle.rfa"));
            FamilySymbol lever = FamilyTools.GetFamilySymbolFromFamilyDocument(familyDoc).Single();
            Assert.Equal("Brass", FamilyTools.GetParametersFromFamilySymbol(lever).List.Single().Value);
        }

        [Fact]
        public void MakesThumbnailsFromThePngPreview()
        {
            // Plain text only, with no image inside.
            string plain = WriteDoor();
            string preview = Path.Combine(Folder, "Chair.rfa");
            // The preview file is a text line followed by PNG bytes, so GetImage has to find the
            // PNG after other content.
            using (Bitmap bitmap = new Bitmap(300, 200))
            using (FileStream file = File.Create(preview))
            {
                Graphics.FromImage(bitmap).Clear(Color.Red);
                byte[] entries = System.Text.Encoding.UTF8.GetBytes("Type: Armchair\n");
                file.Write(entries, 0, entries.Length);
                bitmap.Save(file, ImageFormat.Png);
            }

            // No Open call precedes this; GetImage works without an active project.
            Bitmap image = (Bitmap)FamilyTools.GetImage(preview);

            // The 300 by 200 picture comes back as a 150 by 150 thumbnail.
            Assert.Equal(new Size(150, 150), image.Size);
            // The centre pixel keeps the red fill.
            Assert.Equal(Color.Red.ToArgb(), image.GetPixel(75, 75).ToArgb());
            Assert.Null(FamilyTools.GetImage(plain));
            // Keys are the folder's two .rfa files; the one without a preview maps to null rather
            // than being dropped.
            Dictionary<string, Image> images = FamilyTools.GetImages(Folder);
            Assert.Equal(new[] { preview, plain }, images.Keys.OrderBy(k => k));
            Assert.Null(images[plain]);
            Assert.Equal(new Size(150, 150), images[preview].Size);
        }

        [Fact]
        public void TestShowsAssociatedParametersAndValues()
        {
            Open("Level: Level 1; 0");
            StringWriter output = new StringWriter();
            Console.SetOut(output);

            // Each Associated line ties a family parameter to another name; the message shows that
            // name, a tab and a space, then the type's value.
            FamilyTools.Test(Write(Door,
                "Parameter: Width; Double; PG_GEOMETRY",
                "Parameter: Material; ElementId; PG_MATERIALS",
                "Type: 900 x 2100; Width=900; Material=Oak",
                "Associated: Width; Length",
                "Associated: Material; Finish"));

            // Entries are joined with no separator and all go into one Information dialog.
            Assert.Equal("Information: Length\t 900Finish\t Oak" + Environment.NewLine, output.ToString());
        }

        [Fact]
        public void OpensAFamilyFileAndPlacesAnInstance()
        {
            Document doc = Open();
            // The first type of the loaded door family, "900 x 2100".
            FamilySymbol type = FamilyTools.GetFamilySymbolsFromFamily(FamilyTools.LoadFamily(WriteDoor())).First();

            // Exactly one instance of that type is expected in the active project afterwards.
            FamilyTools.CreateFamilyInstance(type);
            Assert.Same(type, new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single().Symbol);

            string handle = Write("Handle.rfa", "Type: Lever");
            // Opening the family file replaces RevitDoc with the family document.
            FamilyTools.OpenFamilyFile(handle);
            Assert.Equal(handle, RevitTools.RevitDoc.PathName);
            Assert.True(RevitTools.RevitDoc.IsFamilyDocument);
        }

        [Fact]
        public void FindsTypesOfAFamily()
        {
            Open();
            Family door = FamilyTools.LoadFamily(WriteDoor());

            // An exact name returns the type.
            Assert.Equal("1800 x 2100", FamilyTools.GetFamilySymbolFromFamily("1800 x 2100", door).Name);
            // The match is case-sensitive, so a capital X finds nothing and gives null.
            Assert.Null(FamilyTools.GetFamilySymbolFromFamily("1800 X 2100", door));
            // Unlike VerTools.GetFamilySymbols, the blank-named type is skipped.
            Assert.Equal(new[] { "900 x 2100", "1800 x 2100" }, FamilyTools.GetFamilySymbolsFromFamily(door).Select(s => s.Name));
        }

        [Fact]
        public void ReloadingAddsNewTypesAndKeepsTheProjectsValues()
        {
            Document doc = Open();
            // The first load sets D1's Mark to Old.
            Family door = FamilyTools.LoadFamily(Write(Door, "Parameter: Mark; String; PG_IDENTITY_DATA", "Type: D1; Mark=Old"));
            Family reloaded;

            // Door.rfa is rewritten with a changed D1 and a new D2 before reloading through the
            // project with MyFamilyLoadOptions.
            Assert.True(doc.LoadFamily(Write(Door, "Parameter: Mark; String; PG_IDENTITY_DATA", "Type: D1; Mark=New", "Type: D2; Mark=New"),
                new MyFamilyLoadOptions(), out reloaded));

            // Reloading updates the family object already in the project rather than adding
            // another.
            Assert.Same(door, reloaded);
            // D1 keeps the project's Old value, so existing parameter values are not overwritten.
            Assert.Equal("Old", VerTools.GetParameterByName(FamilyTools.GetFamilySymbolFromFamily("D1", door), "Mark").AsString());
            // The new type D2 takes its value from the file.
            Assert.Equal("New", VerTools.GetParameterByName(FamilyTools.GetFamilySymbolFromFamily("D2", door), "Mark").AsString());
        }
    }
}
