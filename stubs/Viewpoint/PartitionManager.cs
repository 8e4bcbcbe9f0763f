// A stand-in for the Galileo Desktop "Viewpoint" COM type library (interop types; not the real library): only the
// members that the Galileo connector calls, so that it compiles. The real partition manager is a COM server of the
// agent's Galileo Desktop terminal on Windows; here, as on a machine without it, creating one fails with
// "class not registered".
using System.Runtime.InteropServices;

namespace Viewpoint
{
    public interface IPartitionManager
    {
        Partition visiblePartition { get; }
    }

    public interface PartitionManager : IPartitionManager
    {
        string ActiveConnectionName { get; }
    }

    public interface Partition
    {
        ScreenBuffer screenBuffer { get; }
    }

    public interface ScreenBuffer
    {
        void PutBuffer(string text);
        void Transmit();
        void ResetKeyboard();
    }

    public class PartitionManagerClass : PartitionManager
    {
        public PartitionManagerClass()
        {
            throw new COMException("Viewpoint.PartitionManager is not registered: Galileo Desktop is not installed", unchecked((int)0x80040154));
        }

        public Partition visiblePartition { get; }

        public string ActiveConnectionName { get; }
    }
}
