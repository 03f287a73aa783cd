using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;



namespace RevitUtils
{
    /// <summary>
    /// Build a Table string. with several rows and columns.  
    /// </summary>
    public class FamilyParametersTable
    {
        /// <summary>
        /// Row 0 is the title row and each later row is one data row. The constructor replaces this
        /// initial list.
        /// </summary>
        private List<string[]> paramTable = new List<string[]>();

        public FamilyParametersTable(List<string[]> paramTable)
        {
            // The caller's list is kept by reference, so later changes to it show through this
            // table.
            this.paramTable = paramTable;
        }

        /// <summary>
        /// the title row of the parameter table. 
        /// </summary>
        public List<string> Title
        { 
            get { return paramTable[0].ToList();}
            // Replaces the title row by array; an empty table throws on index 0.
            set { paramTable[0] = value.ToArray(); }
        }

        /// <summary>
        /// for a certain family symbol or instance.
        /// </summary>
        public List<string> this[int index]
        {
            // Data rows are numbered from 0, skipping the title row; index 0 reads the list's
            // second row.
            get { return paramTable[index + 1].ToList(); }
        }

        /// <summary>
        /// get the total number of instances.
        /// </summary>
        public int DataCount
        {
            // An empty table gives -1, not 0.
            get { return paramTable.Count - 1; }
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
