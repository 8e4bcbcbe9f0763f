/*
 * Holds one fare option's filter settings, an ID and string fields, and gives it value equality.
 * The == operator is the single comparison rule: != negates it, Equals defers to it, and
 * GetHashCode mixes the same fifteen strings plus ID, so equal objects hash alike. AccountName
 * takes no part in either equality or hashing.
 */
using System.ComponentModel.DataAnnotations;

namespace DalmeVia.FocusFareFinder
{
    public class FFFFareOptionsReqRespDto
    {        
        public int? ID { get; set; }
        public string ProfileNames { get; set; }
        public string AccountCodes { get; set; }
        public string Airlines { get; set; }
        public string Classes { get; set; }
        public string Cabins { get; set; }
        public string StartPoints { get; set; }
        public string EndPoints { get; set; }
        public string StartCountries { get; set; }
        public string EndCountries { get; set; }
        public string SpecificPCCOID { get; set; }
        public string FareNickName { get; set; }
        public string FareEntryPrefix { get; set; }
        public string PaxCode { get; set; }
        public string FareAccountCode { get; set; }
        public string FareModifierCode { get; set; }
        public string AccountName { get; set; }

        public static bool operator ==(FFFFareOptionsReqRespDto firstOption, FFFFareOptionsReqRespDto secondOption)
        {
            // ReferenceEquals is used instead of == because == here would call this operator again
            // and recurse without end; same reference, including two nulls, is equal.
            if (ReferenceEquals(firstOption, secondOption))
            {
                return true;
            }
            // Exactly one side null is unequal; this guard must come before any property access.
            if (ReferenceEquals(firstOption, null) || ReferenceEquals(secondOption, null))
            {
                return false;
            }
            // String == compares contents ordinally and case-sensitively, and two null strings
            // match; a null ID equals only another null ID.
            if (firstOption.ID == secondOption.ID &&
                firstOption.AccountCodes == secondOption.AccountCodes &&
                firstOption.Airlines == secondOption.Airlines &&
                firstOption.Cabins == secondOption.Cabins &&
                firstOption.Classes == secondOption.Classes &&
                firstOption.EndCountries == secondOption.EndCountries &&
                firstOption.EndPoints == secondOption.EndPoints &&
                firstOption.FareAccountCode == secondOption.FareAccountCode &&
                firstOption.FareModifierCode == secondOption.FareModifierCode &&
                firstOption.FareNickName == secondOption.FareNickName &&
                firstOption.FareEntryPrefix == secondOption.FareEntryPrefix &&
                firstOption.PaxCode == secondOption.PaxCode &&
                firstOption.ProfileNames == secondOption.ProfileNames &&
                firstOption.SpecificPCCOID == secondOption.SpecificPCCOID &&
                firstOption.StartCountries == secondOption.StartCountries &&
                firstOption.StartPoints == secondOption.StartPoints
                )
            {
                return true;
            }
            else
            {
                return false ;
            }
        }

        public static bool operator !=(FFFFareOptionsReqRespDto firstOption, FFFFareOptionsReqRespDto secondOption)
        {
            return (!(firstOption == secondOption));
        }
                
        public override bool Equals(object compareOption)
        {
            // The is test is false for null, so Equals(null) returns false without reaching the
            // operator.
            if(compareOption is FFFFareOptionsReqRespDto && this == (FFFFareOptionsReqRespDto)compareOption)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null ID hashes to 0, the same start as a null field below.
                int hash = ID.GetHashCode();
                foreach (string field in new[] { AccountCodes, Airlines, Cabins, Classes, EndCountries, EndPoints,
                    FareAccountCode, FareModifierCode, FareNickName, FareEntryPrefix, PaxCode, ProfileNames,
                    SpecificPCCOID, StartCountries, StartPoints })
                {
                    // Multiply-by-31 folding makes field order matter; unchecked lets overflow
                    // wrap. For example, ID 5 followed by a null AccountCodes gives 5 * 31 + 0 =
                    // 155.
                    hash = hash * 31 + (field == null ? 0 : field.GetHashCode());
                }
                return hash;
            }
        }
    }
}
