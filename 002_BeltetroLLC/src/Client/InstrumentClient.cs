using Beltetro.SerialProtocol;
using Beltetro.LLC.Structures;

namespace Beltetro.LLC.Client
{
    // The instrument callbacks are mapped on the LLC signals
    public delegate void InstrumentCallback(InstrumentClient client);
    /// <summary>
    /// Receives the elapsed time as a long; the unit is not fixed by this declaration.
    /// </summary>
    public delegate void TimeElapsedCallback(long timeElapsed);
}
