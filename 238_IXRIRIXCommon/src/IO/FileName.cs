using System.IO;

namespace IXRIRIX.Common.IO
{
    public class FileName
    {
        private readonly string _path;

        public FileName(string path)
        {
            _path = path;
        }

        public static FileName FromPathString(string path) => new FileName(path);

        public FileName ChangeKey(string key) => new FileName(Path.Combine(_path, key));

        public FileInfo ToFileInfo() => new FileInfo(_path);

        public string ToPathString() => _path;

        public override string ToString() => _path;
    }
}
