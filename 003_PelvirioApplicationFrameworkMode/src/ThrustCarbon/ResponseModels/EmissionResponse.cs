using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.ThrustCarbon.ResponseModels
{
    /// <summary>
    /// Emission totals for one itinerary. MethodologyMismatch compares requested and applied
    /// case-insensitively: false when both are null, true when only one is null.
    /// </summary>
    public class EmissionResponse
    {
        /// <summary>
        /// Total emissions in tonnes with all segments combined
        /// </summary>
        [JsonProperty("tonnes_of_emissions")]
        public decimal TonnesOfEmissions { get; set; }

        /// <summary>
        /// Example: 0.1234 tonnes gives "123.40". The "#" pattern drops a leading zero, so 0.0005
        /// tonnes gives ".50" and zero gives ".00". The decimal separator follows the current
        /// culture.
        /// </summary>
        public string KgsOfEmissions { get => (this.TonnesOfEmissions * 1000M).ToString("#.00"); }

        /// <summary>
        /// Equivalencies - range based on methodology requested
        /// </summary>
        [JsonProperty("equivalencies")]
        public List<Equivalency> Equivalencies { get; set; }

        /// <summary>
        /// Invalid Segments - list segment(s) ID's sent in request
        /// </summary>
        [JsonProperty("invalid_segments")]
        public Dictionary<string, Dictionary<string, List<string>>> InvalidSegments { get; set; }

        /// <summary>
        /// Alternative Suggestions
        /// </summary>
        public List<AlternativeSuggestion> Suggestions { get; set; }

        /// <summary>
        /// Total Distance in kms for trip
        /// </summary>
        [JsonProperty("distance")]
        public double? Distance { get; set; }

        /// <summary>
        /// Methodology used to calculate emissions may vary depending on context
        /// </summary>
        [JsonProperty("methodology_applied")]
        public string MethodologyApplied { get; set; }

        /// <summary>
        /// Methodology requested in request
        /// </summary>
        [JsonProperty("methodology_requested")]
        public string MethodologyRequested { get; set; }

        /// <summary>
        /// Indicates if the requested methodology was not applied on the respone
        /// </summary>
        public bool MethodologyMismatch { get => !(this.MethodologyRequested?.ToLower() == this.MethodologyApplied?.ToLower()); }
    }
    public class Equivalency
    {
        /// <summary>
        /// Equivalency type
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Equivalency values - range based on methodology requested
        /// </summary>
        [JsonProperty("values")]
        public List<string> Values { get; set; }

        /// <summary>
        /// Equivalency amount
        /// </summary>
        [JsonProperty("amount")]
        public double Amount { get; set; }

        /// <summary>
        /// Equivalency unit
        /// </summary>
        [JsonProperty("unit")]
        public string Unit { get; set; }
    }
}
