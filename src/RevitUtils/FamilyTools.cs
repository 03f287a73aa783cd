/*
 * Loads families into the active Revit document from rfa files and reads data back out of family
 * documents and loaded families. Loading goes either through a separately opened document or
 * through the active document inside a transaction. Lookups match a file to a loaded family by its
 * trimmed, upper-cased file name and wrap the result as a LoadedFamily or UnloadedFamily. Readers
 * turn the parameters, types and views of a family document into strings, ParaSet entries or table
 * rows. Every method reaches Revit through the static RevitApp, RevitDoc and RevitUIApp of the
 * base class, so RevitUIApp must be set before any call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Drawing;

#pragma warning disable CS0168

///--------------------------------------------
/// Deals With Families
///--------------------------------------------
namespace RevitUtils
{
    /// <summary>
    /// 族工具，实现了 Revit 中族的加载、打开及其他相关操作。
    /// </summary>
    public class FamilyTools : RevitTools
    {
        /// <summary>
        /// 直接通过 rfa 文件内容获得族
        /// </summary>
        /// <param name="rfaFile"></param>
        /// <returns></returns>
        public static Family LoadFamilyFromRfaFile(string rfaFile)
        {
            // Opens the file as a separate document, closed again before returning. Only a family
            // document is loaded into the active document; anything else, or any load error,
            // yields null.
            Document tempDoc = RevitApp.OpenDocumentFile(rfaFile);
            // Stays null unless the file is a family document that loads without error, so callers
            // must check for null.
            Family fm = null;
            if (tempDoc.IsFamilyDocument == true)
            {
                try
                {
                    // Loading through the family document brings that family into the active
                    // document and returns the resulting Family.
                    fm = tempDoc.LoadFamily(RevitDoc);
                }
                catch (Exception e)
                {
                }
            }
            // Closed without saving whether or not the load succeeded, so the opened document does
            // not stay open.
            tempDoc.Close(false);
            return fm;
        }

        /// <summary>
        /// 直接将一个族文档装入当前文档
        /// </summary>
        /// <param name="familyDocument"></param>
        /// <param name="document"></param>
        /// <returns></returns>
        public static Family LoadFamily(Document familyDocument, Document document)
        {
            // Errors from Revit are not caught here and reach the caller.
            return familyDocument.LoadFamily(document);
        }

        /// <summary>
        /// 通过 rfa 文件名加载族 。
        /// </summary>
        /// <param name="rfaFile">待加载的 rfa 文件。</param>
        /// <returns>加载成功返回 Succeeded，文件版本过高返回 Cancelled，加载出错返回 Failed。</returns>
        public static Result ExcecuteLoadFamily(string rfaFile)
        {
            Result result = Result.Succeeded;
            int CurVersionNumber = Int32.Parse(RevitUIApp.Application.VersionNumber);
            // A file saved in a later version than the running one is not loaded and gives
            // Cancelled; GetVersion returns 0 when it cannot read the file, which never exceeds
            // the running version, so such files still go on to the load.
            if (GetVersion(rfaFile) > CurVersionNumber)
            {
                result = Result.Cancelled;
            }
            else
            {
                // Loading into a project changes the model, so it runs inside a named transaction.
                using (Transaction t = new Transaction(RevitDoc, "LoadFamily"))
                {
                    t.Start();
                    try
                    {
                        RevitDoc.LoadFamily(rfaFile);
                    }
                    catch (Exception e)
                    {
                        // The exception is consumed here and Commit below still runs, so the
                        // transaction is closed before the using block ends.
                        result = Result.Failed;
                    }
                    t.Commit();
                }
            }
            return result;
        }

        /// <summary>
        /// 加载族并返回 Family 对象。
        /// </summary>
        /// <param name="rfaFile">待加载的 rfa 文件。</param>
        /// <returns>加载返回成功的Family对象，否则返回 null。</returns>
        public static Family LoadFamily(string rfaFile)
        {
            Family family = null;
            // ExecuteCommand invokes the lambda at once on this thread, so family is assigned
            // before the return; any exception from the load passes out through it.
            ExecuteCommand(RevitDoc, () =>
            {
                using (Transaction t = new Transaction(RevitDoc, "LoadFamily"))
                {
                    t.Start();
                    // family stays null when this overload yields no Family.
                    RevitDoc.LoadFamily(rfaFile, out family);
                    t.Commit();
                }
            });

            return family;
        }

        /// <summary>
        /// 通过 rfa 文件获得已加载的族
        /// </summary>
        /// <param name="rfaFile"></param>
        /// <param name="loadedFamily"></param>
        /// <returns></returns>
        public static bool GetLoadedFamilyByRfaFile(string rfaFile, out Family loadedFamily)
        {
            // Matching ignores case and surrounding spaces: a file named " Door .rfa" gives
            // "DOOR", which matches a loaded family named "door".
            string name = Path.GetFileNameWithoutExtension(rfaFile).Trim().ToUpper();

            var collector = new FilteredElementCollector(RevitDoc);
            collector.OfClass(typeof(Family));
            var iter = collector.GetElementIterator();
            // Stops at the first family whose normalized name matches; later families with the
            // same name are never reached.
            while (iter.MoveNext())
            {
                if (iter.Current.Name.Trim().ToUpper() == name)
                {
                    loadedFamily = iter.Current as Family;
                    return true;
                }
            }
            // No match leaves the out value null and returns false.
            loadedFamily = null;
            return false;
        }

        /// <summary>
        /// 获取某一文件夹中 rfa 文件对应的 Family
        /// </summary>
        /// <param name="folder">族库文件夹路径。</param>
        /// <returns></returns>
        public static List<MyFamily> GetFamiliesFromFolder(string folder)
        {
            // Only rfa files directly in folder are read; subfolders are not searched.
            List<string> files = Directory.GetFiles(folder, "*.rfa", SearchOption.TopDirectoryOnly).ToList();

            List<MyFamily> rs = new List<MyFamily>();
            Family fm = null;
            foreach (var f in files)
            {
                // Each file becomes a LoadedFamily when a family with its file name is in the
                // active document, otherwise an UnloadedFamily, in the order the files were
                // listed.
                if (GetLoadedFamilyByRfaFile(f, out fm))
                {
                    rs.Add(new LoadedFamily(fm, f));
                }
                else
                {
                    rs.Add(new UnloadedFamily(f));
                }
            }
            return rs;
        }

        /// <summary>
        /// 获取某一 rfa 文件对应的 Family
        /// </summary>
        /// <param name="rfaFile"></param>
        /// <returns></returns>
        public static MyFamily GetMyFamilyFromFile(string rfaFile)
        {
            Family fm = null;
            MyFamily mf = null;
            // Same rule as GetFamiliesFromFolder applied to one file, so the result is never null.
            if (GetLoadedFamilyByRfaFile(rfaFile, out fm))
            {
                mf = new LoadedFamily(fm, rfaFile);
            }
            else
            {
                mf = new UnloadedFamily(rfaFile);
            }
            return mf;
        }

        /// <summary>
        /// 获得族中可打印视图
        /// </summary>
        /// <param name="familyDoc"></param>
        /// <param name="views"></param>
        /// <returns></returns>
        public static List<MyViewData> GetViewsFromFamilyDocument(Document familyDoc, out IEnumerable<View> views)
        {
            // The query is deferred: it runs here to fill the list and again each time the caller
            // enumerates views, so views reflects the document at that later time.
            IEnumerable<View> viewCollector = from v in new FilteredElementCollector(familyDoc).OfClass(typeof(View)).Cast<View>() where v.CanBePrinted == true select v;
            List<MyViewData> childs = new List<MyViewData>();
            foreach (var item in viewCollector)
            {
                // Each entry keeps the view itself in Value beside its name for display.
                childs.Add(new MyViewData() { Name = item.Name, Value = item });
            }
            views = viewCollector;
            return childs;
        }

        public static List<FamilySymbol> GetFamilySymbolFromFamilyDocument(Document familyDoc)
        {
            // Every family type in the family document, in collector order.
            return (from fs in new FilteredElementCollector(familyDoc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>() select fs).ToList();
        }

        /// <summary>
        /// 获取族中所有参数值。
        /// </summary>
        /// <param name="fs">族类型。</param>
        /// <returns>返回参数表。</returns>
        public static ParaSet GetParametersFromFamilySymbol(FamilySymbol fs)
        {
            ParaSet set = new ParaSet();
            Document doc = fs.Document;
            foreach (Parameter p in fs.ParametersMap)
            {
                // Group is the name of the parameter group enum value; Value is filled per storage
                // type below and stays null when no case sets it.
                ParaSet.KeyValuePair temp = new ParaSet.KeyValuePair() { Key = p.Definition.Name, Group = p.Definition.ParameterGroup.ToString() };

                switch (p.StorageType)
                {
                    case StorageType.None:
                    case StorageType.Integer:
                    case StorageType.Double:
                        // Numbers are formatted as display strings with units rather than raw
                        // values.
                        temp.Value = p.AsValueString();
                        break;
                    case StorageType.ElementId:
                        ElementId id = p.AsElementId();
                        // Negative ids, -1 for no element and those of built-in items, name no
                        // element; the entry then keeps a null Value.
                        if (id.IntegerValue > -1)
                        {
                            // The id is resolved in the document that owns fs.
                            temp.Value = doc.GetElement(id).Name;
                        }
                        break;
                    case StorageType.String:
                        temp.Value = p.AsString();
                        break;
                    default:
                        break;
                }
                // Every parameter is added, including those whose Value stayed null; entries keep
                // map order and are not sorted here.
                set.List.Add(temp);
            }
            return set;
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static Result ExecuteCommand(Document doc, Action action)
        {
            // Runs action synchronously and opens no transaction, so action must start its own;
            // Succeeded is returned only when action finishes, since any exception leaves from
            // here.
            action.Invoke();
            return Result.Succeeded;
        }

        public static System.Drawing.Image GetImage(string rfaFile)
        {
            System.Drawing.Bitmap img = null;
            // Thumbnails are requested at 150 by 150.
            using (ThumbnailCreator thumbs = new ThumbnailCreator(150, 150))
            {
                try
                {
                    // Cloning gives the caller its own Bitmap apart from the creator; any failure
                    // leaves img null.
                    img = thumbs.GetThumbNail(rfaFile).Clone() as System.Drawing.Bitmap;
                }
                catch (Exception ex)
                {
                }
                thumbs.Dispose();
            }
            return img;
        }

        public static Dictionary<string, System.Drawing.Image> GetImages(string rfaFolder)
        {
            Dictionary<string, System.Drawing.Image> dic = new Dictionary<string, System.Drawing.Image>();
            DirectoryInfo folder = new DirectoryInfo(rfaFolder);
            // Only files directly in the folder are read; each full path becomes a key, and a file
            // whose thumbnail fails maps to null.
            foreach (FileInfo file in folder.GetFiles("*.rfa"))
            {
                dic.Add(file.FullName, GetImage(file.FullName));
            }
            return dic;
        }

        public static void Test(string rfaFile)
        {
            // Opens the file as its own document, closed again once read, and shows every
            // associated parameter of every family parameter in one dialog.
            Document tempDoc = RevitApp.OpenDocumentFile(rfaFile);
            FamilyManager manager = tempDoc.FamilyManager;
            string tx = "";
            foreach (FamilyParameter item in manager.Parameters)
            {
                foreach (Parameter p in item.AssociatedParameters)
                {
                    // Each parameter name is followed by a tab and a space and then its value,
                    // with nothing separating one entry from the next.
                    tx = tx + p.Definition.Name + "\t ";
                    switch (p.StorageType)
                    {
                        case StorageType.None:
                        case StorageType.Integer:
                        case StorageType.Double:
                            tx += p.AsValueString();
                            break;
                        case StorageType.ElementId:
                            ElementId id = p.AsElementId();
                            if (id.IntegerValue > -1)
                            {
                                // Element ids are resolved in the opened family document.
                                // Negative ids name no element and add no text.
                                tx += tempDoc.GetElement(id).Name;
                            }
                            break;
                        case StorageType.String:
                            tx += p.AsString();
                            break;
                        default:
                            break;
                    }
                }
            }
            // Closed without saving before the dialog is shown.
            tempDoc.Close(false);
            ShowMessageBox(tx, "Information");
        }




        /// <summary>
        /// 通过文件获取族对应的明细表
        /// </summary>
        /// <param name="file"></param>
        /// <param name="document"></param>
        /// <returns></returns>
        public static List<string[]> GetParameter(string file, Document document)
        {
            List<string[]> list = new List<string[]>();
            FamilyManager manager = document.FamilyManager;

            // Columns are ordered by parameter group, so parameters of one group sit side by side.
            List<FamilyParameter> paras = (from FamilyParameter p in manager.Parameters
                                           orderby p.Definition.ParameterGroup
                                           select p).ToList();
            List<string> first = new List<string>();
            // Row 0 is the header: this label, then one column per parameter name in the same
            // order as the cells of each data row.
            first.Add("族类型");
            foreach (var item in paras)
            {
                first.Add(item.Definition.Name);
            }
            list.Add(first.ToArray());

            List<FamilyType> types = manager.Types.Cast<FamilyType>().ToList();
            foreach (FamilyType type in types)
            {
                string typeName = type.Name;
                // Types with blank names are skipped unless the family has only one type; for
                // example, a family whose single type is named " " still gets a row.
                if (types.Count == 1 || !string.IsNullOrEmpty(typeName.Trim()))
                {
                    List<string> content = new List<string>();

                    if (types.Count == 1)
                    {
                        // With a single type the row is labelled by the document's file name
                        // without extension instead of the type name.
                        content.Add(System.IO.Path.GetFileNameWithoutExtension(document.PathName));
                    }
                    else
                    {
                        content.Add(typeName);
                    }

                    foreach (var item in paras)
                    {
                        string pValue = string.Empty;
                        switch (item.StorageType)
                        {
                            case StorageType.Double:
                                // Doubles are formatted as display strings with units.
                                pValue = type.AsValueString(item);
                                break;
                            case StorageType.ElementId:
                                ElementId typeId = type.AsElementId(item);
                                // Negative ids name no element and give an empty cell.
                                if (typeId.IntegerValue > -1)
                                {
                                    pValue = document.GetElement(typeId).Name;
                                }
                                else
                                {
                                    pValue = string.Empty;
                                }
                                break;
                            case StorageType.Integer:
                                int? value = type.AsInteger(item);
                                // Both null and int.MinValue give an empty cell; a stored 3 gives
                                // "3".
                                pValue = value == null ? string.Empty : (value == int.MinValue ? string.Empty : value.ToString());
                                break;
                            case StorageType.None:
                                pValue = type.AsValueString(item);
                                break;
                            case StorageType.String:
                                pValue = type.AsString(item);
                                break;
                            default:
                                break;
                        }
                        // Every parameter adds one cell, even an empty one, so each row has as
                        // many cells as the header.
                        content.Add(pValue);
                    }
                    list.Add(content.ToArray());
                }
            }
            return list;
        }

        /// <summary>
        /// 通过文件获取可视化明细表
        /// </summary>
        /// <param name="file"></param>
        /// <param name="familyDocument"></param>
        /// <returns></returns>
        public static FamilyParametersTable GetParameterTable(string file, Document familyDocument)
        {
            // Builds the table from the rows of GetParameter, header row first.
            return new FamilyParametersTable(GetParameter(file, familyDocument));
        }

        public static int GetVersion(string file)
        {
            try
            {
                // Takes the third space-separated word of the saved-in version text; for example,
                // a text whose third word is "2020" gives 2020.
                return Convert.ToInt32(BasicFileInfo.Extract(file).SavedInVersion.Split(' ')[2]);
            }
            catch (Exception e)
            {
                // Any failure, such as a text with fewer than three words or a non-numeric third
                // word, gives 0.
                return 0;
            }
        }

        #region 族新建与放置
        /// <summary>
        /// 打开.rfa族库文件
        /// </summary>
        /// <param name="file"></param>
        public static void OpenFamilyFile(string file)
        {
            // Opens the file and makes it the active document in the Revit window.
            RevitUIApp.OpenAndActivateDocument(file);
        }

        /// <summary>
        /// 放置族
        /// </summary>
        /// <param name="fs"></param>
        /// <returns></returns>
        public static void CreateFamilyInstance(FamilySymbol fs)
        {
            // Hands control to the user to place instances of fs in the active document.
            RevitUIDoc.PromptForFamilyInstancePlacement(fs);

        }
        #endregion

        public static FamilySymbol GetFamilySymbolFromFamily(string familySymbolName, Family family)
        {
            foreach (FamilySymbol symbol in VerTools.GetFamilySymbols(family))
            {
                // Exact, case-sensitive match; the first symbol with that name is returned, and
                // null if none matches.
                if (symbol.Name == familySymbolName)
                {
                    return symbol;
                }
            }
            return null;
        }

        public static List<FamilySymbol> GetFamilySymbolsFromFamily(Family family)
        {
            List<FamilySymbol> symbols = new List<FamilySymbol>();
            foreach (FamilySymbol symbol in VerTools.GetFamilySymbols(family))
            {
                // Types whose name is empty or only spaces are left out.
                if (!string.IsNullOrEmpty(symbol.Name.Trim()))
                {
                    symbols.Add(symbol);
                }
            }
            return symbols;
        }
    }
}
