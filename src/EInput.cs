/*
 * Enumerations naming steering hand phases, what steering links to, and the steering input device.
 */
namespace TCar
{

    public enum SteerHand
    {
        Off,
        Grab,
        Hold,
        Leave
    }

    public enum SteerLink
    {
        None,
        Turn,
        Speed
    }

    public enum SteerDevice
    {
        None,
        Sliders,
        Wheel
    }

}
