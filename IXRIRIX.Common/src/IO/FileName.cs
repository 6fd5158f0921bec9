using System.IO;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.IO
{
    public class FileName
    {
        private readonly string _path;

        public FileName(string path)
        {
            _path = path;
        }

        // The app data base folder; a custom settings file moves it (the program's --settingsfile).
        public static string AppDataPath { get; set; }

        public static FileName AppData => new FileName(AppDataPath ?? Platform.Platform.Current.IntegratorAppDataFolder);

        public static FileName ProgramData => new FileName(Platform.Platform.Current.IntegratorProgramDataFolder);

        public static FileName Temp => new FileName(Platform.Platform.Current.IntegratorTempFolder);

        public static FileName FromPathString(string path) => new FileName(path);

        public static implicit operator string(FileName fileName) => fileName?._path;

        public FileName ChangeKey(string key) => new FileName(Path.Combine(_path, key));

        public FileInfo ToFileInfo() => new FileInfo(_path);

        public string ToPathString() => _path;

        public string ReadAllTextIfExists() => FileUtils.ReadAllTextIfExists(_path);

        public override string ToString() => _path;
    }
}
