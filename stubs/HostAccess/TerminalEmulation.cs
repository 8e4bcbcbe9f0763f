// A stand-in for the Galileo Desktop "HostAccess" COM type library (interop types; not the real library): only the
// members that the Galileo connector calls, so that it compiles. The real class is a COM server installed with
// Galileo Desktop on the agent's Windows machine; here, as on a machine without it, creating one fails with
// "class not registered".
using System.Runtime.InteropServices;

namespace HostAccess
{
    public delegate void _ITerminalEmulationEvents_OnResponseChangeEventHandler(string bstrResponseXML);

    public class TerminalEmulation
    {
        public TerminalEmulation()
        {
            throw new COMException("HostAccess.TerminalEmulation is not registered: Galileo Desktop is not installed", unchecked((int)0x80040154));
        }

        public event _ITerminalEmulationEvents_OnResponseChangeEventHandler OnResponseChange;

        public short NumResponseLines { get; }

        public string this[short index] => null;

        public void MakeEntry(string entry)
        {
        }
    }
}
