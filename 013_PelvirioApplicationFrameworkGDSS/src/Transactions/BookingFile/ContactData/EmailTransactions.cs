/*
 * Collects e-mail addresses from the cached reservation in two passes. The first pass takes
 * addresses nested under each Passenger, which keep that passenger's nameAssocId as their
 * passenger association. The second takes addresses under EmailAddresses, which get no passenger
 * association. Both passes set Type E and an empty segment association.
 */
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.ContactData
{
    public class EmailTransactions : IEmailTransactions
    {
        public List<Email> GetEmails()
        {
            List<Email> emailsList = new List<Email>();

            var passengersEmails = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Passengers").Elements(GDSCache.SNSGetRes + "Passenger");
            // A Passenger that has at least one EmailAddress but no nameAssocId attribute throws,
            // because that Value is read without a null check.
            foreach (var eachPassenger in passengersEmails)
            {                
                foreach (var eEmail in eachPassenger.Elements(GDSCache.SNSGetRes + "EmailAddress"))
                {
                    // A missing Address element leaves OrigData null. A missing id attribute
                    // passes null to Convert.ToInt32, which returns 0.
                    emailsList.Add(new Email
                    {
                        OrigData = eEmail.Element(GDSCache.SNSGetRes + "Address")?.Value,
                        OrigNumber = Convert.ToInt32(eEmail.Attribute("id")?.Value),
                        Type = "E",
                        OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, eachPassenger.Attribute("nameAssocId").Value),
                        OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter)
                    });
                }
            }
            // Descendants matches these addresses at any depth under an EmailAddresses element.
            var additionalEmails = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "EmailAddresses").Descendants(GDSCache.SNSGetRes + "EmailAddress");
            foreach (var eEmail in additionalEmails)
            {
                emailsList.Add(new Email
                {
                    OrigData = eEmail.Element(GDSCache.SNSGetRes + "Address")?.Value,
                    OrigNumber = Convert.ToInt32(eEmail.Attribute("id")?.Value),
                    Type = "E",                    
                    OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter)
                });
            }

            return emailsList;


        }
    }
}
