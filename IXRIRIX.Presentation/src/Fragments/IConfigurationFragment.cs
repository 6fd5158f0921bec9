/*
 * View that lists the configuration item names it needs and receives each item as a name and value
 * pair.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System.Collections.Generic;
    using IXRIRIX.Common.Presentation;

    public interface IConfigurationFragment : IFragment
    {
        IEnumerable<string> RequiredConfigurationItems { get; }

        void LoadConfigItem(string name, string value);
    }
}
