/*
 * Keeps a set of numbers, or the marker "ALL" for every number, as star-separated text in
 * StarredString, and renders it for entry strings and display. Most constructors, Add and Remove
 * feed the two Store overloads, which turn text parsed with the HostAssociation pattern, or a
 * collection, into that text and fall back to "ALL" on empty input; Merge writes its sorted union
 * directly. GDSString and HumanReadableString parse each part as an integer and compress
 * consecutive runs into ranges, and the Contains overloads test numbers, other sets and booking
 * file items against the stored text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using System.Text;
using Pelvirio.ApplicationFramework.Models.Resources;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class StarString : BaseModel
    {
        /// <summary>
        /// Separator written between non-adjacent numbers in GDSString; GDSString,
        /// GDSFareEntryString, HumanReadableString and ToString all throw when it is null or empty.
        /// </summary>
        public string AndCharacter { get; set; }
        /// <summary>
        /// Either "ALL" or numbers joined by '*', such as "1*2*5"; the collection Store sorts and
        /// de-duplicates, while the text Store keeps the order the pattern yields.
        /// </summary>
        public string StarredString { get; set; }

        public StarString(string andCharacter)
        {
            AndCharacter = andCharacter;
            StarredString = "ALL";
        }

        public StarString(string associationsAndCharacter, int paxNum, bool markFirst = false)
        {
            AndCharacter = associationsAndCharacter;
            if (markFirst)
            {
                var associationCollection = new List<int>();
                // With markFirst, 3 marks the first items 1, 2 and 3. Zero or less gives an empty
                // list, which Store turns into "ALL".
                for (var i = 1; i <= paxNum; i++){associationCollection.Add(i);}

                Store(associationCollection);
            }
            else
            {
                Store(paxNum.ToString());
            }
        }

        public StarString(string andCharacter, string associationString)
        {
            AndCharacter = andCharacter;
            Store(associationString);
        }

        public StarString(string andCharacter, IEnumerable<string> associationCollection)
        {
            AndCharacter = andCharacter;
            Store(associationCollection);
        }

        public StarString(string andCharacter, IEnumerable<int> associationCollection)
        {
            AndCharacter = andCharacter;
            Store(associationCollection);
        }

        public void Store(string associationString)
        {
            // Null, empty, "0" and "ALL" all mean every number.
            if (string.IsNullOrEmpty(associationString) || associationString == "0" || associationString == "ALL")
            {
                StarredString = "ALL";
            }
            else
            {
                var workingString = new StringBuilder();
                // Each match adds either one number from its Single group, with leading zeros
                // trimmed, or every number from Start to End inclusive; for example a Single of
                // "03" adds "3*" and Start 5 with End 7 adds "5*6*7*". A Start greater than End
                // adds nothing.
                foreach (Match m in Regex.Matches(associationString, RegularExpressions.HostAssociation))
                {
                    if (m.Groups["Single"].Success)
                    {
                        workingString.AppendFormat("{0}{1}", m.Groups["Single"].Value.TrimStart(new[] { '0' }), "*");
                    }
                    else if (m.Groups["Start"].Success)
                    {
                        var start = Convert.ToInt32(m.Groups["Start"].Value);
                        var end = Convert.ToInt32(m.Groups["End"].Value);
                        for (int i = start; i <= end; i++)
                        {
                            workingString.AppendFormat("{0}{1}", i, "*");
                        }
                    }
                }
                // Dropping the trailing star gives "3*5*6*7" for the example above; if nothing
                // matched, StarredString ends up empty rather than "ALL".
                StarredString = workingString.ToString().TrimEnd(new[] { '*' });
            }
        }

        public void Store<T>(IEnumerable<T> associationCollection)
        {
            // An empty collection means every number, and any element whose text is "ALL"
            // overrides the rest.
            if (associationCollection.Any())
            {
                if (associationCollection.Any(ac => ac.ToString() == "ALL"))
                {
                    StarredString = "ALL";
                }
                else
                {
                    var builder = new StringBuilder();
                    // Duplicates are removed and the rest ordered by numeric value, so {3, 1, 3,
                    // 2} stores "1*2*3"; an element whose text is not an integer makes
                    // Convert.ToInt32 throw a FormatException.
                    foreach (var a in associationCollection.Distinct().OrderBy(ob => Convert.ToInt32(ob.ToString())))
                    {
                        builder.AppendFormat("{0}{1}", a, "*");
                    }
                    StarredString = builder.ToString().TrimEnd(new[] { '*' });
                }
            }
            else
            {
                StarredString = "ALL";
            }
        }

        public string GDSString
        {
            get
            {
                if (string.IsNullOrEmpty(AndCharacter))
                {
                    throw new Exception("GDS AndCharacter has not been set correctly");
                }
                var gdsString = new StringBuilder();
                var splitString = StarredString.Split('*');
                // Consecutive numbers are compressed into first-last ranges. Tracing "1*2*3*5"
                // with AndCharacter ".": 1 is written, 2 and 3 open a run, and 5 breaks it, so
                // "-3" then ".5" are added, giving "1-3.5"; "1*3*4" gives "1.3-4".
                if (splitString.Length > 1)
                {
                    var rangesExist = false;
                    var prevInt = Convert.ToInt32(splitString[0]);
                    gdsString.Append(prevInt);
                    for (var i = 1; i < splitString.Length; i++)
                    {
                        var thisInt = Convert.ToInt32(splitString[i]);
                        if (prevInt + 1 == thisInt)
                        {
                            rangesExist = true;
                            // A run that reaches the last element is closed here, because the loop
                            // ends before any later break could close it.
                            if (i == splitString.Length - 1)
                            {
                                gdsString.AppendFormat("-{0}", thisInt);
                            }
                        }
                        else 
                        {
                            // A repeated number neither breaks nor extends a run; it closes an
                            // open run only as the last element, so "1*2*2" gives "1-2".
                            if (prevInt != thisInt)
                            {
                                if (rangesExist)
                                {
                                    gdsString.AppendFormat("-{0}", prevInt);
                                    rangesExist = false;
                                }
                                gdsString.AppendFormat("{0}{1}", AndCharacter, thisInt);
                            }
                            else if (rangesExist && i == splitString.Length - 1)
                            {
                                gdsString.AppendFormat("-{0}", prevInt);
                            }
                        }
                        prevInt = thisInt;
                    }
                }
                else
                {
                    // A single number, "ALL" or an empty string is passed through as it is.
                    gdsString.Append(StarredString);

                }

                return gdsString.ToString();
            }
        }

        public string GDSFareEntryString(List<Passenger> passengers)
        {
            if (string.IsNullOrEmpty(AndCharacter))
            {
                throw new Exception("GDS AndCharacter has not been set correctly");
            }

            // For the "." and "," separators the fare entry is just the compressed GDSString; any
            // other separator switches to the passenger-based form below.
            if (AndCharacter == ".")
            {
                return GDSString;
            }

            if (AndCharacter == ",")
            {
                return GDSString;
            }
            
            var gdsString = new StringBuilder();
            var splitString = StarredString.Split('*');
            if (StarredString != "ALL")
            {
                for (var i = 0; i < splitString.Length; i++)
                {
                    // Each number is matched to the first passenger whose AbsNameNumber equals it,
                    // and that passenger's name number is written followed by '/'; for "2*4" this
                    // gives passenger 2's name number, '/', then passenger 4's. First throws
                    // InvalidOperationException when no passenger matches.
                    var currentNum = Convert.ToInt32(splitString[i]);
                    var pax = passengers.First(ppax => ppax.AbsNameNumber == currentNum);
                    gdsString.Append(pax.SabreNameNumber);
                    gdsString.Append("/");
                }
                // Removes the '/' left after the last passenger.
                gdsString.Remove(gdsString.Length - 1, 1);
            }
            else
            {
                // "ALL" names every passenger.
                gdsString.Append(string.Join("/", passengers.Select(ppax => ppax.SabreNameNumber)));
            }
            return gdsString.ToString();
        }

        public string HumanReadableString
        {
            get
            {
                if (string.IsNullOrEmpty(AndCharacter))
                {
                    throw new Exception("GDS AndCharacter has not been set correctly");
                }
                var humanReadableString = new StringBuilder();
                var splitString = StarredString.Split('*');
                // Uses the same run compression as GDSString but with " to " and ", " as
                // separators, so "1*2*3*5" reads "1 to 3, 5".
                if (splitString.Length > 1)
                {
                    var rangesExist = false;
                    var prevInt = Convert.ToInt32(splitString[0]);
                    humanReadableString.Append(prevInt);
                    for (var i = 1; i < splitString.Length; i++)
                    {
                        var thisInt = Convert.ToInt32(splitString[i]);
                        if (prevInt + 1 == thisInt)
                        {
                            rangesExist = true;
                            if (i == splitString.Length - 1)
                            {
                                humanReadableString.AppendFormat(" to {0}", thisInt);
                            }
                        }
                        else 
                        {
                            if (prevInt != thisInt)
                            {
                                if (rangesExist)
                                {
                                    humanReadableString.AppendFormat(" to {0}", prevInt);
                                    rangesExist = false;
                                }
                                humanReadableString.AppendFormat("{0}{1}", ", ", thisInt);
                            }
                        }
                        prevInt = thisInt;
                    }
                }
                else
                {
                    humanReadableString.Append(StarredString);

                }

                return humanReadableString.ToString();
            }
        }

        public int NumberInStarredString
        {
            get
            {
                // Both "ALL" and "0" count as zero, so the count is of listed numbers, not of what
                // "ALL" covers.
                if (StarredString == "ALL" || StarredString == "0" )
                {
                    return 0;
                }
                return StarredString.Split('*').Length;
            }
        }

        /// <summary>
        /// Zero never matches. markFirst (a specific lookup) stops "ALL" from matching every
        /// number, so only numbers that are actually listed return true.
        /// </summary>
        public bool Contains(int value, bool markFirst = false)
        {
            if (value == 0)
            {
               return false;
            }

            if (!markFirst)
            {
                if (StarredString == "ALL")
                {
                    return true;
                }
            }

            var numberArray = StarredString.Split('*');
            foreach (var n in numberArray)
            {
                if (n == value.ToString())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With stringInNumericWithWhitespaceRequirementsPresent the text may hold several numbers
        /// ("1*2*3", "1 2") and any one held here matches.
        /// </summary>
        public bool Contains(string number, bool specificLookup = false, bool stringInNumericWithWhitespaceRequirementsPresent = false)
        {
            if (string.IsNullOrEmpty(number)) { return false; }
            // "ALL" as the argument matches only for a general lookup, and "ALL" stored here
            // matches any number only when specificLookup is false.
            if (number == "ALL") { return !specificLookup; }
            if (stringInNumericWithWhitespaceRequirementsPresent)
            {
                // Splitting on runs of non-digits turns "1*2*3" or "1 2" into separate numbers;
                // each is checked without the flag, and empty pieces from leading or trailing
                // separators are skipped.
                return Regex.Split(number, @"\D+").Where(n => n.Length > 0).Any(n => Contains(n, specificLookup));
            }
            // Without the flag the text must be a plain integer; "1*2" makes Convert.ToInt32 throw
            // a FormatException.
            var intNumber = Convert.ToInt32(number);
            return Contains(intNumber, specificLookup);
        }

        public bool Contains(StarString starString)
        {
            if (starString == null) { return false; }

            // An argument holding "ALL" always overlaps. Otherwise the result is true when any of
            // its numbers is held here, so "1*2" contains "2*5" although 5 is absent: an overlap
            // test, not a subset test.
            if (starString.StarredString == "ALL")
            {
                return true;
            }
            return starString.StarredString.Split('*').Any(ss => Contains(ss, false));
        }

        public List<T> Contains<T>(List<T> completeList) where T : BookingFileItem
        {
            var returnlist = new List<T>();
            foreach (var t in completeList)
            {
                if (Contains(t.OrigNumber, false))
                {
                    returnlist.Add(t);
                }
            }

            return returnlist;
        }

        public bool IsSame(StarString starString)
        {
            if (starString == null)
            {
                return false;
            }
            // Compares the stored text, so two sets holding the same numbers in a different order
            // count as different.
            return StarredString == starString.StarredString;
        }
        
        public void Add(string number)
        {
            // Adding to "ALL" changes nothing, since it already covers every number.
            if (string.IsNullOrEmpty(number) || StarredString == "ALL") 
            { return; }
            var numberList = StarredString.Split('*').ToList();
            if (!numberList.Contains(number))
            {
                numberList.Add(number);
            }
            // Storing through the collection Store sorts and de-duplicates, so adding 2 to "1*3"
            // gives "1*2*3".
            Store(numberList);
        }

        public void Add(int number)
        {
            Add(number.ToString());
        }

        public void Remove(string number)
        {
            if (string.IsNullOrEmpty(number)) 
            { return; }
            // "ALL" has no explicit list to take a number out of, so removing from it throws.
            if (StarredString == "ALL")
            {
                throw new Exception("The StarString is set to ALL, cannot remove indicated number");
            }
            var numberList = StarredString.Split('*').ToList();
            numberList.RemoveAll(ra => ra == number);
            // Removing the only number leaves an empty list, which Store turns into "ALL";
            // removing 3 from "3" gives "ALL".
            Store(numberList);
        }

        public void Remove(int number)
        {
            Remove(number.ToString());
        }

        public void Merge(StarString starString)
        {
            if (starString == null || string.IsNullOrEmpty(starString.StarredString))
            { return; }
            // When either side is "ALL" this set is left unchanged, so merging "1*2" with "ALL"
            // still gives "1*2".
            if (StarredString == "ALL" || starString.StarredString == "ALL")
            { return; }
            // Numbers are parsed as 16-bit integers, so a value outside -32768 to 32767 throws an
            // OverflowException; the union drops duplicates and the result is sorted, so "1*4"
            // merged with "2*4" gives "1*2*4".
            var fullString = StarredString.Split('*').Select(x => Convert.ToInt16(x)).ToList();
            var addString = starString.StarredString.Split('*').Select(x => Convert.ToInt16(x)).ToList();
            var workingList = fullString.Union(addString).OrderBy(n => n).ToList();
            StarredString = string.Join("*", workingList);
        }

        public string[] ToArray()
        {
            return StarredString.Split('*');
        }

        public StarString Clone()
        {
            if (StarredString == "ALL")
            {
                return new StarString(AndCharacter);
            }
            // The copy is rebuilt by parsing the compressed GDSString through the text Store, so
            // it relies on the HostAssociation pattern reading AndCharacter-separated numbers and
            // ranges back into the same list.
            return new StarString(AndCharacter, GDSString);
        }

        public override string ToString()
        {
            return GDSString;
        }
    }
}
