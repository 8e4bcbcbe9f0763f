using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.ThrustCarbon.ResponseModels
{
    /// <summary>
    /// alternative_suggestions is kept raw in AlternativeSuggestionsJToken. The
    /// AlternativeSuggestions dictionary has no JsonProperty, so deserialization leaves it as the
    /// empty dictionary created here.
    /// </summary>
    public class SuggestionResponse
    {
        Dictionary<string, AlternativeSuggestion> _alternativeSuggestions = new Dictionary<string, AlternativeSuggestion>();
        
        /// <summary>
        /// Emission Response for submitted Itinerary
        /// </summary>
        [JsonProperty("emission_summary")]
        public EmissionResponse EmissionSummary { get; set; }

        [JsonProperty("alternative_suggestions")]
        public JToken AlternativeSuggestionsJToken { get; set; }

        public Dictionary<string, AlternativeSuggestion> AlternativeSuggestions
        {
            get
            {
                return this._alternativeSuggestions;
            }
            set
            {
                this._alternativeSuggestions = value;
            }
        }

        [JsonProperty("carbon_budget")]
        public CarbonBudget CarbonBudget { get; set; }
    }

    public class AlternativeSuggestion
    {
        /// <summary>
        /// Alternative suggestion type
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Alternative suggestion order
        /// </summary>
        [JsonProperty("order")]
        public int Order { get; set; }

        /// <summary>
        /// Alternative suggestion heading
        /// </summary>
        [JsonProperty("heading")]
        public string Heading { get; set; }

        /// <summary>
        /// Alternative suggestion message shown in row
        /// </summary>
        [JsonProperty("body")]
        public string Body { get; set; }

        /// <summary>
        /// Alternative suggestion links
        /// </summary>
        [JsonProperty("links")]
        public List<Link> Links { get; set; }
    }

    /// <summary>
    /// budget_available must be a whole number to deserialize into the int; budget_remaining allows
    /// fractions such as 18.5.
    /// </summary>
    public class CarbonBudget
    {
        /// <summary>
        /// Carbon budget available e.g. "30"
        /// </summary>
        [JsonProperty("budget_available")]
        public int BudgetAvailable { get; set; }

        /// <summary>
        /// Carbon budget remaining e.g. "18.5"
        /// </summary>
        [JsonProperty("budget_remaining")]
        public double BudgetRemaining { get; set; }

        /// <summary>
        /// Carbon budget links
        /// </summary>
        [JsonProperty("links")]
        public List<Link> Links { get; set; }
    }

    public class Link
    {
        /// <summary>
        /// Link Url
        /// </summary>
        [JsonProperty("uri")]
        public string Uri { get; set; }

        /// <summary>
        /// Order of link in links list
        /// </summary>
        [JsonProperty("order")]
        public int Order { get; set; }

        /// <summary>
        /// Link Title
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }
    }
}
