/*
 * Supplies a connection name that is looked up on first read and then cached in a static field.
 * The lookup reads a text file in the user's Personal folder if one exists; otherwise it asks a
 * COM partition manager for its active connection name and then releases that COM object. The
 * setter replaces the cached value.
 */
using System.IO;
using System.Runtime.InteropServices;
using Viewpoint;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Comms
{
    public class ConnectionName
    {
        private static string _gdsConnectionName = string.Empty;

        public static string GDSConnectionName
        {
            get
            {
                // An empty result is not cached, so each get repeats the lookup until a non-empty
                // name is found or set. Setting null or empty also causes a fresh lookup.
                if (string.IsNullOrEmpty(_gdsConnectionName))
                {
                    _gdsConnectionName = GetCurrentConnectionName();
                }

                return _gdsConnectionName;
            }

            set
            {
                _gdsConnectionName = value;
            }
        }

        private static string GetCurrentConnectionName()
        {
            string connectionName = string.Empty;
            // A file in the user's Personal folder takes precedence over the name the COM
            // partition manager reports. Its text is returned without surrounding blanks or newline.
            string connectionNameFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\PelvirioCurrentConnectionName.txt";

            if (File.Exists(connectionNameFile))
            {
                connectionName = File.ReadAllText(connectionNameFile).Trim();
            }
            else
            {
                PartitionManagerClass partitionMgr = new PartitionManagerClass();
                connectionName = partitionMgr.ActiveConnectionName;

                // Releases the runtime callable wrapper right after the property is read, so the
                // COM object is not held until garbage collection.
                Marshal.ReleaseComObject(partitionMgr);
            }

            return connectionName;
        }
    }
}
