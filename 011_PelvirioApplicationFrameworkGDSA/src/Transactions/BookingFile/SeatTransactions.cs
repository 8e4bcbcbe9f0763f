/*
 * Reads seat requests from the cached PNR's SSR data elements and turns them into Seat models, one
 * per rail seat detail or one per ssrb passenger reference. For flight seats, each ssrb crossRef
 * is mapped to a passenger number through PaxSegReference.PaxReference. The passenger list is used
 * only to copy the name and is loaded lazily through PassengerTransactions.GetPassengersBasic when
 * the caller supplies none. Seat attributes come from matching seatPaxInfo characteristics when
 * present, otherwise from the ssrb seat types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.General;


namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile
{
    public class SeatTransactions : ISeatTransactions
    {
        /// <summary>
        /// Cached passenger list; each public GetSeats call resets it before InternalGetSeats reads
        /// it.
        /// </summary>
        private List<Passenger> _passengers;

        /// <summary>
        /// Loads names from the PNR on the first read after the field is null, so a null list
        /// passed to GetSeats also triggers the load.
        /// </summary>
        private List<Passenger> Passengers
        {
            get
            {
                if (_passengers == null)
                {
                    PassengerTransactions trans = new PassengerTransactions();
                    _passengers = trans.GetPassengersBasic();
                }

                return _passengers;
            }
            set { _passengers = value; }
        }

        /// <summary>
        /// Uses the caller's passengers to fill PaxName instead of parsing names from the PNR
        /// again.
        /// </summary>
        public List<Seat> GetSeats(List<Passenger> passengers)
        {
            Passengers = passengers;

            return InternalGetSeats();
        }

        public List<Seat> GetSeats()
        {
            // Clearing the cache forces a fresh load, so a list from an earlier
            // GetSeats(passengers) call is not reused.
            Passengers = null;
            return InternalGetSeats();
        }

        private List<Seat> InternalGetSeats()
        {
            List<Seat> retVal = new List<Seat>();
            // Picks SSR data elements that contain at least one ssrb crossRef; each candidate
            // needs elementManagementData and serviceRequest children for this filter to be
            // evaluated.
            var allSeatElements = GDSCache.GDSPNR.Descendants("dataElementsMaster")
                .Descendants("dataElementsIndiv")
                .Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "SSR" 
                           && dei.Element("serviceRequest").Descendants("ssrb").Descendants("crossRef").Any());

            foreach (var seatEle in allSeatElements)
            {
                // Built once per data element and shared by every seat produced from it.
                AssociationsConverter associationConverter = new AssociationsConverter(seatEle);
                // indicates if booking is a train booking.

                if (seatEle.Descendants("railSeatDetails").Any())
                {
                    // One Seat per railSeatDetails. Leading zeros are stripped, so coach "007"
                    // becomes "7" and an all-zero value becomes an empty string.
                    foreach (var railSeat in seatEle.Descendants("railSeatDetails").ToList())
                    {
                        XElement railSeatRef = railSeat.Element("railSeatReferenceInformation").Element("railSeatReferenceDetails");

                        retVal.Add(new Seat()
                        {
                            OrigNumber = Convert.ToInt32(seatEle.Element("elementManagementData").Element("lineNumber").Value),
                            OrigPassengerAssociation = associationConverter.Passengers,
                            OrigSegmentAssociation = associationConverter.Segments,
                            // Train seats don't have alt att and seat status - weird
                            Status = new Status()
                            {
                                Code = seatEle.Element("serviceRequest").Element("ssr").Element("status").Value
                            },
                            TrainCoach = railSeatRef.Element("coachNumber").Value.TrimStart('0'),
                            Location = railSeatRef.Element("seatNumber").Value.TrimStart('0'),
                            Type = "RAIL"
                        });
                    }
                }
                else
                {
                    // One Seat per ssrb; all share the element's line number, status and segment
                    // association, but each gets its own passenger.
                    var ssrBElements = seatEle.Element("serviceRequest").Descendants("ssrb").ToList();
                    var seatPaxInfoElements = seatEle.Descendants("seatPaxInfo");

                    foreach (var ssrBElement in ssrBElements)
                    {
                        string xrefNum = ssrBElement.Element("crossRef").Value;
                        // Translates the element's crossRef into the passenger's absolute name
                        // number, which also builds the passenger association below.
                        string paxRealNum = PaxSegReference.PaxReference[xrefNum];

                        // A passenger number with no match only leaves PaxName unset.
                        var pax = Passengers.Where(p => p.AbsNameNumber.ToString() == paxRealNum).FirstOrDefault();

                        Seat seat = new Seat()
                        {
                            OrigNumber = Convert.ToInt32(seatEle.Element("elementManagementData").Element("lineNumber").Value),
                            OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, paxRealNum),
                            OrigSegmentAssociation = associationConverter.Segments,
                            Status = new Status()
                            {
                                Code = seatEle.Element("serviceRequest").Element("ssr").Element("status").Value
                            },
                            Type = "FLIGHT"
                        };

                        if (pax != null)
                            seat.PaxName = pax.Name;

                        // Location prefers the ssrb's own data text and falls back to the SSR
                        // freeText; with neither, OrigData and Location stay unset.
                        if (ssrBElement.Element("data") != null)
                        {
                            seat.OrigData = ssrBElement.Element("data").Value;
                            seat.Location = ssrBElement.Element("data").Value;
                        }
                        else if (seatEle.Element("serviceRequest").Element("ssr").Element("freeText") != null)
                        {
                            seat.OrigData = seatEle.Element("serviceRequest").Element("ssr").Element("freeText").Value;
                            seat.Location = seatEle.Element("serviceRequest").Element("ssr").Element("freeText").Value;
                        }

                        // we need to check where seatPaxInfo.cross ref is equal to the counter.
                        var pairSSRETypeSeats = seatPaxInfoElements.Where(spi => spi.Element("crossRef") != null
                                                                        && spi.Element("crossRef").Element("reference").Element("number").Value == xrefNum);

                        // When seatPaxInfo entries reference this crossRef, their
                        // seatCharacteristic codes are used instead of the ssrb seatType codes,
                        // skipping the value "1A"; the two sources are never merged.
                        if (pairSSRETypeSeats.Any())
                        {
                            // A seat that is prefer and chargeable - experiment as still haven't got a good PNR to test. Not for testing trains
                            foreach (var seatEA in pairSSRETypeSeats.Descendants("seatPaxDetails").Descendants("genericDetails").Descendants("seatCharacteristic"))
                            {
                                if (seatEA.Value != "1A")
                                {
                                    seat.Attributes.Add(new SeatAttribute()
                                    {
                                        Code = seatEA.Value
                                    });
                                }                                
                            }
                        }
                        else
                        {
                            foreach (var ss in ssrBElement.Descendants("seatType"))
                            {
                                seat.Attributes.Add(new SeatAttribute()
                                {
                                    Code = ss.Value
                                });
                            }
                        }

                        retVal.Add(seat);
                    }
                }
            }

            return retVal;
        }
    }
}
