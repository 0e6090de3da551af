namespace SharedLib
{
    /// <summary>
    /// This holds conversion options only, and no conversion happens in this class.
    /// OnTheFlySucceeded is set by whatever code runs the conversion.
    /// </summary>
    public class OnTheFlyConversionCls
    {
        // Properties
        /// <summary>
        /// A boolean value. When true, means we need to do on-the-fly onversion
        /// </summary>
        public bool DoOnTheFlyConversion { get; set; }

        /// <summary>
        /// Define the mapping folder/directory where all the material mapping directories and files will be defined.
        /// </summary>
        public string MappingFolder { get; set; }

        /// <summary>
        /// Define the main cutlist dblist database full directory and filename.
        /// </summary>
        public string DBFullPathName { get; set; }

        /// <summary>
        /// Define the solidworks documnet (Part file) fild full directory and file name.
        /// </summary>
        public string PartFileFullPathName { get; set; }

        /// <summary>
        /// Define the part file extension, so if in a .sldprt file, then this value should be .sldprt.
        /// </summary>
        public string PartFileExtension { get; set; }

        /// <summary>
        /// To indicate whether we were able to convert successfully on-the-fly.
        /// We use this to var to indicate to the calling code whether we can ignore the displayed error.
        /// </summary>
        public bool OnTheFlySucceeded { get; set; }

        /// <summary>
        /// Holds the full directory and file name of the cut-list, alongside CutListFileName, which
        /// holds the file name alone.
        /// </summary>
        public string CutListFullPathName { get; set; }
        public string CutListFileName { get; set; }

        // Constructor
        public OnTheFlyConversionCls()
        {
            // Every string starts as empty rather than null, so callers can test or concatenate
            // paths without null checks. Both flags start false, so no conversion is requested and
            // no success is reported until code sets them.
            DoOnTheFlyConversion = false;
            MappingFolder = string.Empty;
            DBFullPathName = string.Empty;
            PartFileFullPathName = string.Empty;
            PartFileExtension = string.Empty;
            OnTheFlySucceeded = false;
            CutListFullPathName = string.Empty;
            CutListFileName = string.Empty;
        }
    }
}
