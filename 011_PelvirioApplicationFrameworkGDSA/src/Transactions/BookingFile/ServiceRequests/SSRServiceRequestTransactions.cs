/*
 * Turns PNR data elements whose segmentName is "SSR" into SSR models and derives travel documents
 * from the DOCS and DOCO entries. Each public method sets Passengers first and then calls
 * InternalGetSSRServiceRequests, which reads GDSCache.GDSPNR, keeps only codes known to
 * Decoders.GetAllSSRCodes and looks up passenger names through Passengers. Setting Passengers to
 * null, as the parameterless methods do, makes the getter load the list from
 * PassengerTransactions.GetPassengersBasic on first use. Passing a list to the other overload
 * skips that load.
 */
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.ServiceRequests
{
	public class SSRServiceRequestTransactions : ISSRServiceRequestTransactions
	{
		private List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Passenger> _passengers;
		/// <summary>
		/// Lazy accessor: a null backing field is filled from GetPassengersBasic on the next read,
		/// so setting null forces a fresh load.
		/// </summary>
		private List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Passenger> Passengers
		{
			get
			{
				if (_passengers == null)
				{
					PassengerTransactions pt = new PassengerTransactions();
					this._passengers = pt.GetPassengersBasic();
					pt = null;
				}

				return this._passengers;
			}
			set
			{
				this._passengers = value;
			}
		}

		public List<Models.GDS.BookingFile.ServiceRequests.SSR> GetSSRServiceRequests(List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Passenger> passengers)
		{
			this.Passengers = passengers;
			return InternalGetSSRServiceRequests();
		}

		public List<Models.GDS.BookingFile.ServiceRequests.SSR> GetSSRServiceRequests()
		{
			this.Passengers = null;
			return InternalGetSSRServiceRequests();
		}

		public List<Models.GDS.BookingFile.ServiceRequests.TravelDocument> GetSSRTravelDocuments()
		{
			this.Passengers = null;
			List<Models.GDS.BookingFile.ServiceRequests.SSR> ssrs = InternalGetSSRServiceRequests();

			List<Models.GDS.BookingFile.ServiceRequests.TravelDocument> travelDocList = new List<Models.GDS.BookingFile.ServiceRequests.TravelDocument>();

			// Fields come from OrigData split on '/'. The document type is field 0 for DOCS and
			// field 1 for DOCO. An entry with too few fields for the indices read throws and is
			// skipped by the empty catch, so the result can hold fewer documents than there are
			// DOCS and DOCO SSRs.
			ssrs.FindAll(ssr => ssr.Code == "DOCS" || ssr.Code == "DOCO").ForEach(ssr =>
			{
				try
				{
					string[] origdata = ssr.OrigData.Split('/');

					Models.General.TravelDocumentType docType = new Models.General.TravelDocumentType() 
                    { 
                        Code = (ssr.Code == "DOCS" ? origdata[0] : origdata[1])
                    };

					string docNumber = origdata[2];

					DateTime? issueDate = null;
					DateTime? dateOfBirth = null;

					Country issuedByCountry = new Country();
					string issuedByLocation = string.Empty;

					Country nationalityCountry = new Country();
					string nationalityLocation = string.Empty;

					Country applicableToCountry = new Country();

					Gender gender = new Gender();

					// DOCS fields as read here: 1 issuing country, 3 nationality, 4 birth date, 5
					// gender, 6 expiry. Example: "P/GBR/123/GBR/01JAN80/M/01JAN30" gives type P,
					// number 123, both countries GBR and gender M.
					if (ssr.Code == "DOCS")
					{
						// Date of Birth
						dateOfBirth = DateTimeConverter.ConvertHostFormat(origdata[4], string.Empty, calculateIfDateInFuture: false, calculatingDOB: true); // DDMMMYY

						issuedByCountry = new Country(origdata[1]); // ICTCNT
						nationalityCountry = new Country(origdata[3]); // NCTCNT

						gender.Code = origdata[5]; // GNDR
					}
					else if (docType.Code == "V")
					{
						// issue date, always visa 
						issueDate = DateTimeConverter.ConvertHostFormat(origdata[4], string.Empty, calculateIfDateInFuture: false, calculatingDOB: false); // DDMMMYY

						// A field 0 of length 2 or 3 becomes NationalityCountry, and any other
						// non-empty value becomes NationalityLocation. An empty field leaves both
						// at their defaults. Field 3 below follows the same length rule for
						// IssuedByCountry and IssuedByLocation.
						if (!string.IsNullOrEmpty(origdata[0]))
						{
							if (origdata[0].Length == 2 || origdata[0].Length == 3)
							{
								// isssuing country, iso code 2or3
								nationalityCountry = new Country(origdata[0]); // ICTCNT
							}
							else
							{
								// issuingloc, airport code 3
								nationalityLocation = origdata[0]; // ICTLOC
							}
						}

						if (!string.IsNullOrEmpty(origdata[3]))
						{
							if (origdata[3].Length == 2 || origdata[3].Length == 3)
							{
								// nationailty, visa type 2
								issuedByCountry = new Country(origdata[3]);  // NCTCNT
							}
							else
							{
								// address
								issuedByLocation = origdata[3];  // AFEP
							}
						}

						// apply, 
						applicableToCountry = new Country(origdata[5]); // ATCNT
					}

					// Expiry is field 6 for DOCS when it is non-empty. Otherwise, including a DOCS
					// with an empty field 6, field 7 is used if it exists and is non-empty, else
					// the value is null.
					DateTime? passExpiry = ssr.Code == "DOCS" && !string.IsNullOrEmpty(origdata[6])
						? DateTimeConverter.ConvertHostFormat(origdata[6], string.Empty, calculateIfDateInFuture: false, calculatingDOB: false)
						: (origdata.Count() > 7 && !string.IsNullOrEmpty(origdata[7])
							? DateTimeConverter.ConvertHostFormat(origdata[7], string.Empty, calculateIfDateInFuture: false, calculatingDOB: false)
							: (DateTime?)null);

					Models.GDS.BookingFile.ServiceRequests.TravelDocument tmpTD = new Models.GDS.BookingFile.ServiceRequests.TravelDocument(ssr)
					{
						DocumentType = docType,
						DocumentNumber = docNumber,
						IssueDate = issueDate,
						DateOfBirth = dateOfBirth,
						ExpiryDate = passExpiry,

						IssuedByCountry = issuedByCountry,
						IssuedByLocation = issuedByLocation,
						NationalityCountry = nationalityCountry,
						NationalityLocation = nationalityLocation,

						ApplicableToCountry = applicableToCountry,

						Gender = gender
					};

					travelDocList.Add(tmpTD);
				}
				catch (Exception)
				{
				}

			});

			return travelDocList;
		}

		private List<Models.GDS.BookingFile.ServiceRequests.SSR> InternalGetSSRServiceRequests()
		{
			List<Models.GDS.BookingFile.ServiceRequests.SSR> SSRs = new List<Models.GDS.BookingFile.ServiceRequests.SSR>();
			// The segmentName test runs first through &&, so only SSR entries reach the
			// serviceRequest checks, which expect that element to exist.
			var ssrsFromEpnr = GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv")
				.Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "SSR" 
						// Make sure that it has serviceRequest and not serviceRequestBreakOut
						&& dei.Element("serviceRequest").Descendants("ssr").Any()
						&& dei.Element("serviceRequest").Descendants("ssrb").Any() == false);

			foreach (var item in ssrsFromEpnr)
			{
				XElement ssr = item.Element("serviceRequest").Element("ssr");
                string ssrCode = ssr.Element("type").Value;
                if(ssrCode.StartsWith("FQ")) { continue; } // FQTV and FQTU are loyalty schemes and they should not be here
                // Codes missing from the decoder list are skipped entirely, and the first matching
                // entry supplies Name and Type.
                var info = Decoders.GetAllSSRCodes().Where(asc => asc.Code == ssrCode);

				if (info.Any())
				{
					AssociationsConverter assoc = new AssociationsConverter(item);
					// Several freeText nodes are joined with single spaces. With none, OrigData
					// falls back to the SSR type code.
					var freeText = ssr.Descendants("freeText").Select(a => a.Value).ToList();

					//Need to grab CLID memebership information outside of ssr SSR FreeText
					if (ssrCode == "CLID")
					{
						var membershipNumber = item.Element("frequentFlyerInformationGroup")?.Element("frequentTravellerInfo")?.Element("frequentTraveler")?.Element("membershipNumber")?.Value;
						// A missing membership path adds null, which string.Join renders as empty.
						// ["A", null] gives "A ", and a lone null gives an empty OrigData instead
						// of the type code.
						freeText.Add(membershipNumber);
					}

					// A passenger matches when its AbsNameNumber as text equals the association's
					// GDSString exactly. No match leaves PaxName null.
					var passenger = Passengers.Where(pax => pax.AbsNameNumber.ToString() == assoc.Passengers.GDSString).FirstOrDefault();

					var ssrToAdd = new Models.GDS.BookingFile.ServiceRequests.SSR 
                    { 
                        OrigPassengerAssociation = assoc.Passengers, 
                        OrigSegmentAssociation = assoc.Segments, 
                        NumberRequired = ssr.Element("quantity") != null ? Convert.ToInt32(ssr.Element("quantity").Value) : 1, 
                        OrigNumber = Convert.ToInt32(item.Element("elementManagementData").Element("lineNumber").Value),

						OrigData = freeText.Any() ? string.Join(" ", freeText) : ssr.Element("type").Value,
						Code = ssrCode,
						Name = info.First().Name,
						Type = info.First().Type,
						Vendor = new Models.General.Vendor() { Code = ssr.Element("companyId").Value },
						Status = new Models.General.Status() { Code = ssr.Element("status").Value },
						PaxName = passenger?.Name
					};

					if (ssrCode == "CTCM" || ssrCode == "CTCE")
					{
						var tempPhoneNumberData = ssrToAdd.OrigData?.Replace("//", "@").Replace("..", "_").Replace("./", "-");

						if (!string.IsNullOrEmpty(tempPhoneNumberData))
						{
							if (tempPhoneNumberData.Contains("/"))
							{
								tempPhoneNumberData = tempPhoneNumberData.Split('/')[0];
							}

							if (ssrCode == "CTCM")
							{
								ssrToAdd.CTCMData = tempPhoneNumberData;
							}

							if (ssrCode == "CTCE")
							{
								ssrToAdd.CTCEData = tempPhoneNumberData;
							}
						}
					}

					SSRs.Add(ssrToAdd);
				}
			}

			return SSRs;
		}
	}
}
