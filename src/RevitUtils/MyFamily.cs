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
            // Revit opens no document while a transaction is open, so no transaction is used. An
            // error is shown in a dialog and FamilyDocument keeps its previous value.
            try
            {
                FamilyDocument = RevitTools.RevitApp.OpenDocumentFile(FamilyRfaFile);
            }
            catch (System.Exception ex)
            {
                TaskDialog.Show("Error", ex.Message);
            }

        }

        /// <summary>
        /// 关闭族文档
        /// </summary>
        public void CloseDocument()
        {
            if (this.IsOpenedDocument)
            {
                // Revit closes no document while a transaction is open, so no transaction is used.
                // The reference is cleared only once the document is closed; an error is shown in a
                // dialog.
                try
                {
                    // false closes the family document without saving changes.
                    FamilyDocument.Close(false);
                    FamilyDocument = null;
                }
                catch (System.Exception ex)
                {
                    TaskDialog.Show("Error", ex.Message);
                }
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
