namespace Pelvirio.ApplicationFramework.GDS.Galileo
{
    /// <summary>
    /// Reads a pseudo city code from the host's agency fields.
    /// </summary>
    public static class PseudoCityCode
    {
        /// <summary>
        /// The host pads agency fields with blanks (and the longer ones with leading zeros); the
        /// pseudo city code itself is up to four characters.
        /// </summary>
        public static string GetPCC(string agencyField)
        {
            string pcc = (agencyField ?? string.Empty).Trim();
            return pcc.Length > 4 ? pcc.TrimStart('0') : pcc;
        }
    }
}
