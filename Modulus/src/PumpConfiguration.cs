namespace Modulus
{
    /// <summary>
    /// Injector pumps fitted, as the instrument configuration reports them: a bit mask with 1 for
    /// the front (left, injector 1) pump and 2 for the back (right, injector 2) pump.
    /// </summary>
    public enum PumpConfiguration
    {
        NoPump = 0,
        Front = 1,
        Back = 2,
        FrontAndBack = 3
    }
}
