namespace AlviDexLib
{
    /// <summary>
    /// This is the master object that will be passed between the calling program and the DLL
    /// It contains all the defintiions, decoded data, mapping and data and other things
    /// it needs to manage the mapping process and uploading parts into the target RG3 software.
    /// </summary>
    public class RG3MapMaster
    {
        public string MapFolder { get; set; }
        public string MapDBName { get; set; }
        public string MapDBFullName { get; set; }
        public string PartFileFullName { get; set; }
        public string PartsFileName { get; set; }
        public string PartsFileExtension { get; set; }
        public string PartsFileSeparator { get; set; }
        public int RowsToSkip { get;set; }

        public PartsFileParts PartsForMapping { get; set; }

        public RG3MapMaster()
        {
            MapFolder = string.Empty;
            // This is the default file name of the mapping database. MapDBFullName is left null,
            // unlike the other strings.
            MapDBName = "RG3Mapping.db";
            PartFileFullName = string.Empty; 
            PartsFileName = string.Empty;
            PartsFileExtension = string.Empty;
            PartsFileSeparator = string.Empty;
            RowsToSkip = 0;

            PartsForMapping = new PartsFileParts();
        }
    }
}
