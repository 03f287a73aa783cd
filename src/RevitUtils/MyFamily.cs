using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Drawing;

namespace RevitUtils
{
    /// <summary>
    /// 族对象
    /// </summary>
    public abstract class MyFamily
    {
        public abstract string FamilyName { get;}

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="rfaFile"></param>
        public MyFamily(string rfaFile)
        {
            FamilyRfaFile = rfaFile;
            // A new object never holds an open document; OpenDocument must be called first.
            FamilyDocument = null;
        }

        /// <summary>
        /// 打开族文档
        /// </summary>
        public void OpenDocument()
        {
            // Runs inside DoTransaction on the active document, so an error is shown in a dialog
            // and FamilyDocument keeps its previous value.
            RevitTools.DoTransaction(() =>
            {
                FamilyDocument = RevitTools.RevitApp.OpenDocumentFile(FamilyRfaFile);
            });
            
        }

        /// <summary>
        /// 关闭族文档
        /// </summary>
        public void CloseDocument()
        {
            if (this.IsOpenedDocument)
            {
                RevitTools.DoTransaction(() =>
                {
                    // false closes the family document without saving changes.
                    FamilyDocument.Close(false);
                });
                // Cleared even if closing failed, since DoTransaction shows the error and does not
                // rethrow.
                FamilyDocument = null;
            }
        }

        public bool IsOpenedDocument{
            get{
                // Only tracks the held reference, not whether Revit still has the document open.
                return FamilyDocument != null;
            }
        }

        public Document FamilyDocument { get; set; }

        public string FamilyRfaFile { get; set; }

        public System.Drawing.Image Thumbs { get; set; }

        public Family Family
        {
            get
            {
                return family;
            }
            set
            {
                family = value;
            }
        }

        protected Family family;
    }
}
