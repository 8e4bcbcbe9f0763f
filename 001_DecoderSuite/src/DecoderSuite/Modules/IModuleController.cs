/*
 * Contract shared by decoder modules: Run builds a view model from a GDS session and sets
 * LatestVersion.
 */
using DecoderSuite.Classes;
using Pelvirio.ApplicationFramework.GDS;
using Serilog.Events;

namespace DecoderSuite.Modules
{
    public interface IModuleController
    {
        DecoderViewModel Run(IGDS gds);
        string LatestVersion { get; set; }
    }
}
