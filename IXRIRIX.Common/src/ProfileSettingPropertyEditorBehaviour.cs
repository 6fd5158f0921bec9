/*
 * Editor behaviour Normal (0) or DisabledOnEdit (1) for a profile setting.
 */
namespace IXRIRIX.Common;

public enum ProfileSettingPropertyEditorBehaviour
{
    Normal = 0,
    DisabledOnEdit = 1
}
