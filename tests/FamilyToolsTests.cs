using System.Linq;
using Autodesk.Revit.DB;
using RevitUtils;
using Xunit;

namespace RevitUtils.Tests
{
    public class FamilyToolsTests : AddInTest
    {
        // Job 4: a loaded family is matched ignoring case and spaces; the rest are unloaded.
        [Fact]
        public void FindsLoadedAndUnloadedFamiliesOfAFolder()
        {
            Document doc = Open("Level: Level 1; 0");
            string door = Write(" door a .rfa", "Type: D1");
            string window = Write("Window.rfa", "Type: W1");
            Write("Notes.txt", "Type: N1");
            Family loaded;
            doc.LoadFamily(Write("DOOR A.rfa", "Type: D1"), out loaded);

            var families = FamilyTools.GetFamiliesFromFolder(Folder).ToDictionary(f => f.FamilyRfaFile);

            Assert.Equal(3, families.Count);
            Assert.IsType<LoadedFamily>(families[door]);
            Assert.Same(loaded, families[door].Family);
            Assert.Equal("DOOR A", families[door].FamilyName);
            Assert.IsType<UnloadedFamily>(families[window]);
            Assert.Equal("Window", families[window].FamilyName);
            Assert.IsType<UnloadedFamily>(FamilyTools.GetMyFamilyFromFile(window));
            Assert.IsType<LoadedFamily>(FamilyTools.GetMyFamilyFromFile(door));
        }
    }
}
