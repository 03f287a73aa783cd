using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.ApplicationServices;

namespace RevitUtils
{
    /// <summary>
    /// 包含 Revit 常用静态对象的类。
    /// </summary>
    public class RevitTools        
    {      
        /// <summary>
        /// 当前应用。
        /// </summary>
        public static UIApplication RevitUIApp
        {
            // Must be set before any other member is used, because RevitApp and RevitUIDoc
            // dereference it.
            get;
            set;
        }

        /// <summary>
        /// 当前应用。
        /// </summary>
        public static Autodesk.Revit.ApplicationServices.Application RevitApp
        {
            get
            {
                return RevitUIApp.Application;
            }
        }

        /// <summary>
        /// 当前 Revit 活动文档。
        /// </summary>
        public static UIDocument RevitUIDoc
        {
            get
            {
                return RevitUIApp.ActiveUIDocument;
            }
        }

        /// <summary>
        /// 当前 Document 对象。
        /// </summary>
        public static Document RevitDoc
        {
            get
            {
                // With no active document this gives null, and transactions built on it cannot
                // start.
                if (RevitUIDoc == null)
                {
                    return null;
                }
                return RevitUIDoc.Document;
            }
        }

        /// <summary>
        /// 开启操作模型事务。
        /// </summary>
        /// <param name="action">需要进行的操作。</param>
        /// <param name="commit">事务是否完成。若commit为false，则操作会被撤回</param>
        public static void DoTransaction(Action action, string transactionName, bool commit=true)
        {
            // Any exception from Start or action is caught. A started transaction is rolled back,
            // the message shown in a dialog, and nothing is rethrown.
            using (Transaction t = new Transaction(RevitDoc, transactionName))
            {
                try
                {
                    t.Start();
                    action.Invoke();
                    // With commit false, the transaction is disposed still open and Revit rolls
                    // back the changes.
                    if (commit == true)
                    {
                        t.Commit();
                    }
                }
                catch (Exception ex)
                {
                    if (t.GetStatus() == TransactionStatus.Started)
                    {
                        t.RollBack();
                    }
                    TaskDialog.Show("Error", ex.Message);
                }
            }
        }

        public static void DoTransaction(Action action, bool commit = true)
        {
            // Uses the fixed name "transaction" in the undo history.
            DoTransaction(action, "transaction", commit);
        }

        /// <summary>
        /// 显示警告窗口
        /// </summary>
        /// <param name="context">信息内容</param>
        /// <param name="title">标题</param>
        public static void ShowMessageBox(string context, string title = "Information")
        {
            TaskDialog.Show(title, context);
        }
}
}
