using System.IO;

namespace RevitUtils
{
    /// <summary>
    /// 未在项目文件中加载的族
    /// </summary>
    public class UnloadedFamily : MyFamily
    {
        public override string FamilyName{
            get{
                // No family is loaded, so the name comes from the file name without extension.
                return Path.GetFileNameWithoutExtension(FamilyRfaFile);
            }
        }

        public UnloadedFamily(string familyFile)
            : base(familyFile)
        {
        }
    }
}
