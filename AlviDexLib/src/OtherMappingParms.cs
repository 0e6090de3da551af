namespace AlviDexLib
{
    /// <summary>
    /// This class holds additional parameters that the user can state somewhere when they map
    /// columns.
    /// </summary>
    public class OtherMappingParms
    {
        /// <summary>
        /// This is the number of leading rows in the parts file to skip, for example header lines.
        /// </summary>
        public int PartsFileRowsToSkip { get; set; }

        public OtherMappingParms() 
        { 
            PartsFileRowsToSkip = 0;
        }
    }
}
