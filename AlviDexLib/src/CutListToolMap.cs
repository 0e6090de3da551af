using System.Collections.Generic;

namespace AlviDexLib
{
    /// <summary>
    /// This class contains the information about the tools that have been mapped
    /// </summary>
    public class MappedToolsCls
    {
        public bool HaveTools { get; set; }
        public int NumTools { get; set; }
        public List<MappedToolCls> Tools { get; set; }

        public MappedToolsCls()
        {
            Tools = new List<MappedToolCls>();
            HaveTools = false;
            NumTools = 0;
        }

        /// <summary>
        /// Set the IDs from 0
        /// </summary>
        public void SetIDs()
        {
            // Ids follow the list order, so reordering or removing tools changes them and needs
            // another call.
            for (int i = 0; i < Tools.Count; i++)
            {
                Tools[i].id = i;
            }
        }
    }

    /// <summary>
    /// This class contains the information about the individual tool that has been mapped
    /// </summary>
    public class MappedToolCls
    {
        public int id { get; set; }
        public string CutListColumnName { get; set; }
        public string ColumnAttribute { get; set; }

        public MappedToolCls()
        {
            id = 0;
            CutListColumnName = string.Empty;
            ColumnAttribute = string.Empty;
        }
    }
}
