using System.Collections.Generic;

namespace AlviDexLib
{
    /// <summary>
    /// This class contains the information about the Secondary Operations that have been
    /// mapped.
    /// </summary>
    public class SecondaryOperationsCls
    {
        /// <summary>
        /// The flag and count are set by the caller. They are not worked out from the list.
        /// </summary>
        public bool HaveSecondaryOperations { get; set; }
        public int NumSecondaryOperations { get; set; }
        public List<SecondaryOperationCls> SecondaryOperations { get; set; }

        public SecondaryOperationsCls()
        {
            SecondaryOperations = new List<SecondaryOperationCls>();
            HaveSecondaryOperations = false;
            NumSecondaryOperations = 0;
        }
    }

    /// <summary>
    /// This class contains the information about one Secondary Operation that has been mapped
    /// </summary>
    public class SecondaryOperationCls
    {
        public string CutListColumnName { get; set; }
        /// <summary>
        /// This is an offset value stored per secondary operation. It defaults to 0.
        /// </summary>
        public double OffsetIn { get; set; }

        public SecondaryOperationCls()
        {
            CutListColumnName = string.Empty;
            OffsetIn = 0.0;
        }
    }
}
