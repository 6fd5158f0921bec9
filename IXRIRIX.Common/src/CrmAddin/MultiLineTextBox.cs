namespace IXRIRIX.Common.CrmAddin;

/// <summary>
/// A Control that subclasses TextBox and has
/// been specifically tailored for multi-line textboxes
/// and doesn't pretend to be a generic textbox but rather what it says it is.
/// </summary>
public class MultiLineTextBox : TextBox
{
    /// <summary>
    /// Adds no behaviour yet, so it acts exactly like its TextBox base.
    /// </summary>
    public MultiLineTextBox()
    {
    }
}
