namespace IXRIRIX.Common
{
    public enum CallCenterLevel
    {
        Basic,
        Premium
    }
}
