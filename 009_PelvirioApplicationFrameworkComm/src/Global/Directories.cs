/*
 * Declares Directories as an empty public class with no members.
 */
namespace Pelvirio.ApplicationFramework.Common.Global
{
    public class Directories
    {

    }
}
