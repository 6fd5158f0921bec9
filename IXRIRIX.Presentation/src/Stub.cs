namespace IXRIRIX.Presentation
{
    // Marker type: start-up code takes this assembly from it to register its presenters.
    public class Stub
    {
    }
}
