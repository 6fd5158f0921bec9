namespace IXRIRIX.Common.CrmAddin;

/// <summary>
/// object that represents phone call activity
/// </summary>
public class CallActivityObject2 : CallActivityObject        //subclassed to include the new answered field
{
    /// <summary>
    /// Null means whether the call was answered is not known, which is different from false.
    /// </summary>
    public bool? Answered { get; set; }

}
