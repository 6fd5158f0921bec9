/*
 * Contract that looks up a configuration string value by name.
 */
namespace IXRIRIX.Common.Configuration;
public interface IConfiguration
{
    string GetValue(string name);
}
