/*
 * Holds one segment of a split, linked by SplitId, with its time span and the raw data blocks
 * recorded in it.
 */
using System;
using System.Collections.Generic;

namespace BravoLia.Commons.ExternalProviders.Sensoria.Models
{
    public class Segment
    {
        public int SegmentId { get; set; }

        public int SplitId { get; set; }

        public DateTimeOffset Start { get; set; }

        public DateTimeOffset End { get; set; }

        public IEnumerable<RawData> RawData { get; set; }
    }
}
