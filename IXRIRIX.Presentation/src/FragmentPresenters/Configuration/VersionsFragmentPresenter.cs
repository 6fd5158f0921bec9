/*
 * Lists the file name and version of each assembly loaded in the current AppDomain when the
 * fragment attaches. The collection is sorted by Name in ascending order. Assemblies with an empty
 * file name or version text are skipped.
 */
using System;
using System.ComponentModel;
using System.IO;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class VersionsFragmentPresenter : FragmentPresenter<IVersionsCfgFragment>
    {
        private readonly SortedObservableCollectionEx<FileVersionsViewModel> _fileVersions =
            new SortedObservableCollectionEx<FileVersionsViewModel>("Name", ListSortDirection.Ascending);

        public VersionsFragmentPresenter(IViewPresenter parent) : base(parent) {}

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var asmName = asm.GetName();
                var version = asmName.Version.ToString();
                // Path.GetFileName takes the last segment of the CodeBase location. For example, a
                // file URI ending in "/bin/Foo.dll" gives "Foo.dll".
                var name = Path.GetFileName(asmName.CodeBase);

                if (name.IsNullOrEmpty() || version.IsNullOrEmpty())
                {
                    continue;
                }

                _fileVersions.Add(new FileVersionsViewModel(name, version));
            }

            this.Fragment.FileVersions = _fileVersions;
        }
    }
}
