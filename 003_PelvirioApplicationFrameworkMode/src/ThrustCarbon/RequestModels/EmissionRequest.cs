/*
 * Single request body: a flat segment list sent as "segments". It is created empty, so segments
 * can be added without a null check.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.ThrustCarbon.RequestModels
{
    public class EmissionRequest
    {
        [JsonProperty("segments")]
        public List<SegmentBase> Segments { get; set; }

        public EmissionRequest()
        {
            Segments = new List<SegmentBase>();
        }
    }
}
