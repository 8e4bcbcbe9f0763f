/*
 * Describes one terminal work area: its host, id, active flag and status, the booking open in it
 * and the signed-on user.
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.Session
{
    /// <summary>
    /// One work area of the terminal session.
    /// </summary>
    public class AreaInfo : BaseModel
    {
        public string HostGDS { get; set; }
        public string AreaID { get; set; }
        public bool CurrentActive { get; set; }
        public string AreaStatus { get; set; }
        public string PNRName { get; set; }
        public bool IsPNROpen { get; set; }
        public string UserInitials { get; set; }
        public string UserID { get; set; }
        public string AAACity { get; set; }
    }
}
