/*
 * Holds a request to decode a booking class into class and cabin names. Only Carrier, FlightClass
 * and FlightStartDate carry Required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DalmeVia.EncodeDecode
{
    public class ClassAndCabinInfoReqDto
    {
        [Required]
        public string Carrier { get; set; }
        [Required]
        public string FlightClass { get; set; }
        /// <summary>
        /// DateTime is a value type, so Required never fails here. An omitted date binds as
        /// DateTime.MinValue and still passes validation.
        /// </summary>
        [Required]
        public DateTime FlightStartDate { get; set; }
        /// <summary>
        /// The remaining flight, route and continent fields are optional strings and may be null.
        /// </summary>
        public string FlightNumber { get; set; }
        public string CodeShareCarrier { get; set; }
        public string EquipmentCode { get; set; }
        public string StartPointCode { get; set; }
        public string StartCountryCode { get; set; }
        public string StartContinentName { get; set; }
        public string EndPointCode { get; set; }
        public string EndCountryCode { get; set; }
        public string EndContinentName { get; set; }
    }
}
