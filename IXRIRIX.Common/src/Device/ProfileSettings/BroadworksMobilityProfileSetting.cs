/*
 * A switchable setting whose only field is the inherited Enabled toggle; it has no description
 * attribute.
 */
namespace IXRIRIX.Common.Device.ProfileSettings
{
    [System.Serializable]
    public class BroadworksMobilityProfileSetting : ActiveProfileSetting
    {        
    }
}
