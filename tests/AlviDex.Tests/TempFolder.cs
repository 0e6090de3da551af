namespace AlviDex.Tests
{
    /// <summary>
    /// A folder for one test. SQLiteMapping joins a folder and a file name with a backslash, so
    /// on Linux its files land beside the folder: both live in one parent that is removed at the end.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        private readonly string parent = Directory.CreateTempSubdirectory("alvidex").FullName;

        public TempFolder()
        {
            Path = Directory.CreateDirectory(System.IO.Path.Combine(parent, "work")).FullName;
        }

        public string Path { get; }

        /// <summary>The folder and a file name joined as SQLiteMapping joins them.</summary>
        public string Join(string fileName) => Path + @"\" + fileName;

        public void Dispose() => Directory.Delete(parent, true);
    }
}
