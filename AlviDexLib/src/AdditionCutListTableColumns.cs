using System.Collections.Generic;

namespace AlviDexLib
{
    /// <summary>
    /// A list of additional columns for the CutList database table
    /// </summary>
    public class AdditionCutListTableColumns
    {
        /// <summary>
        /// Starts empty. AddAdditionalColumns copies only the entries whose IncludeThisColumn is
        /// true.
        /// </summary>
        public List<CutListGenerationColDef> addCutListTableColDefs { get; set; }

        /// <summary>
        /// The list is created here, so callers can add to it without a null check.
        /// </summary>
        public AdditionCutListTableColumns()
        {
            addCutListTableColDefs = new List<CutListGenerationColDef>();
        }
    }
}
