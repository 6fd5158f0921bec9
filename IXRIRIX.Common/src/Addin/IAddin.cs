using System.Threading.Tasks;

namespace IXRIRIX.Common.Addin;

/// <summary>
/// Do not derive from this class. Use <see cref="IAddinConfigControl"/> to provide
/// config control implementation.
/// </summary>
public interface IAddin
{
    string Id { get; }
    string Description { get; }

    /// <summary>
    /// Load receives the add-in's saved configuration string.
    /// </summary>
    Task Load(string cfg);
    Task Unload();

    /// <summary>
    /// Returns the control used to edit this add-in's configuration.
    /// </summary>
    IAddinConfigControl CreateConfigControl();
}
