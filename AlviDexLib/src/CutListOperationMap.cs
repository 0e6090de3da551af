using System.Collections.Generic;

namespace AlviDexLib
{
    /// <summary>
    /// This class holds the information about the operations that have been
    /// mapped from the parts file.
    /// </summary>
    public class MappedOperationsCls
    {
        /// <summary>
        /// HaveOperations and NumOperations are not kept in step with the Operations list. The
        /// caller must set them.
        /// </summary>
        public bool HaveOperations { get; set; }
        public int NumOperations { get; set; }
        public List<OperationMapCls> Operations { get; set; }

        public MappedOperationsCls()
        {
            Operations = new List<OperationMapCls>();
            HaveOperations = false;
            NumOperations = 0;
        }
    }

    /// <summary>
    /// This class holds the information of one operation
    /// </summary>
    public class OperationMapCls
    {
        public int id { get; set; }
        public string CutListColumnName { get; set; }
        public string ColumnAttribute { get; set; }
        public double OffsetIn { get; set; }

        /// <summary>
        /// ColumnAttribute must contain a '-' followed by an integer, e.g. "X-3" gives id 3.
        /// Without a '-', sa[1] throws IndexOutOfRangeException. A part that is not a number makes
        /// Convert throw FormatException.
        /// </summary>
        public void SetID()
        {
            string[] sa = this.ColumnAttribute.Split(new char[] { '-' });
            id = System.Convert.ToInt32(sa[1]);
        }

        public OperationMapCls()
        {
            id = 0;
            CutListColumnName = string.Empty;
            ColumnAttribute = string.Empty;
            OffsetIn = 0.0;
        }
    }
}
