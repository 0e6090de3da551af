using System.Collections.Generic;

namespace AlviDexLib
{
    /// <summary>
    /// This object contains the list of column attributes which can be mapped to the target file
    /// </summary>
    public class PartsMapColumnOptions
    {
        /// <summary>
        /// This holds the attribute choices offered to the user when mapping columns.
        /// </summary>
        public List<PartsMapColumnOption> partsMapColumnOptions { get; set; }
        
        public PartsMapColumnOptions()
        {
            partsMapColumnOptions = new List<PartsMapColumnOption>();
        }
    }
}
