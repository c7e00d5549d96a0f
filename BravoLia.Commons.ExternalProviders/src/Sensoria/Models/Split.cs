/*
 * Holds one split of a session with its time span and the segments it contains; each segment
 * points back to it by SplitId.
 */
using System;
using System.Collections.Generic;

namespace BravoLia.Commons.ExternalProviders.Sensoria.Models
{
    public class Split
    {
        public int SplitId { get; set; }

        public DateTimeOffset Start { get; set; }

        public DateTimeOffset End { get; set; }

        public List<Segment> Segments { get; set; }
    }
}
