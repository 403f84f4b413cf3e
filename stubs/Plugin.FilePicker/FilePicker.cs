// Stand-in for Plugin.FilePicker (not served by NuGet): returns the file the user named for the next pick.
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static FilePickerImplementation Current { get; } = new FilePickerImplementation();
    }

    public class FilePickerImplementation
    {
        public static string NextPath { get; set; }

        public Task<FileData> PickFile()
        {
            var path = NextPath;
            NextPath = null;
            return Task.FromResult(path == null ? null : new FileData(path));
        }
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath) => FilePath = filePath;

        public string FilePath { get; }
        public string FileName => Path.GetFileName(FilePath);
    }
}
