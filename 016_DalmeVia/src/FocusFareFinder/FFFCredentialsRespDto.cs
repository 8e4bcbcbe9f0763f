/*
 * Holds credentials returned as three plain strings: account number, user name and password. This
 * class applies no masking.
 */
namespace DalmeVia.FocusFareFinder
{
    public class FFFCredentialsRespDto
    {
        public string MystiflyAccountNumber { get; set; }
        public string MystiflyUserName { get; set; }
        public string MystiflyPassword { get; set; }
    }
}
