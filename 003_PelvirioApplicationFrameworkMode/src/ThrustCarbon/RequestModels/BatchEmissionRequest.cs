/*
 * Batch request body: a list of segment lists, sent as "segments". The constructor creates it
 * empty, so callers can add lists straight away.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.ThrustCarbon.RequestModels
{
    public class BatchEmissionRequest
    {
        [JsonProperty("segments")]
        public List<List<SegmentBase>> BatchSegments { get; set; }

        public BatchEmissionRequest()
        {
            BatchSegments = new List<List<SegmentBase>>();
        }
    }
}
