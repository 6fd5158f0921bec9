/*
 * Holds a fixed name and version pair for one file.
 */
using System;
using IXRIRIX.Common;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.ViewModels
{
    public class FileVersionsViewModel : ViewModel
    {
        public string Name { get; }
        public string Version { get; }

        public FileVersionsViewModel(string name, string version)
        {
            Name = name;
            Version = version;
        }
    }
}
