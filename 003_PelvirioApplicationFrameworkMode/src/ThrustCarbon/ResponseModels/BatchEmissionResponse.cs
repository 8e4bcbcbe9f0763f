/*
 * Deserialised batch reply: one EmissionResponse for each key, matched back to the request's
 * inputs, plus comparison figures across the batch.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.ThrustCarbon.ResponseModels
{
    public class BatchEmissionResponse
    {
        /// <summary>
        /// Dictionary of key to emission - use key to match to input list
        /// </summary>
        [JsonProperty("segments")]
        public Dictionary<string, EmissionResponse> Segments { get; set; }

        [JsonProperty("compare")]
        public Compare Compare { get; set; }
    }

    /// <summary>
    /// Highest, lowest and average are plain doubles, so they read as zero when the reply leaves
    /// them out.
    /// </summary>
    public class Compare
    {
        [JsonProperty("highest_emissions")]
        public double HighestEmissions { get; set; }

        [JsonProperty("lowest_emissions")]
        public double LowestEmissions { get; set; }

        [JsonProperty("average_emissions")]
        public double AverageEmissions { get; set; }

        /// <summary>
        /// This one is nullable, so a missing comparison value stays null instead of becoming zero.
        /// </summary>
        [JsonProperty("comparison_emissions")]
        public double? ComparisonEmissions { get; set; }

        [JsonProperty("comparison_emissions_method")]
        public string ComparisonEmissionsMethod { get; set; }
    }
}
