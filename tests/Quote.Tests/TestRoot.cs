using System;
using System.IO;
using BriviVik.Base;

namespace Quote.Tests
{
    /// <summary>
    /// Points the user-data root at a fresh temporary folder for one test.
    /// </summary>
    public sealed class TestRoot : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "quote-tests-" + Guid.NewGuid().ToString("N"));

        public TestRoot()
        {
            Directory.CreateDirectory(Path);
            CommonWorkDatas.Root = Path;
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
