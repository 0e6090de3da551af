namespace AlviDexLib
{
    /// <summary>
    /// This object contains one parts file and its decoded parts.
    /// </summary>
    public class PartsFileToConvert
    {
        /// <summary>
        /// This is a public field, not a property, and it is not set by the constructor, so it
        /// starts as null.
        /// </summary>
        public System.IO.FileInfo fileInfo;
        public PartsFileParts partsFileParts { get; set; }

        public PartsFileToConvert() 
        {
            partsFileParts = new PartsFileParts();
        }
    }
}
