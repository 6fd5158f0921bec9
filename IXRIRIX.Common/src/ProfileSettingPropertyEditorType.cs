/*
 * Profile setting editor kinds from None (0) through Custom (8).
 */
namespace IXRIRIX.Common;

public enum ProfileSettingPropertyEditorType
{
    None = 0,
    Toggle = 1,
    Text = 2,
    Uri = 3,
    Telephone = 4,
    Numeric = 5,
    Choice = 6,
    DateTime = 7,
    Custom = 8
}
