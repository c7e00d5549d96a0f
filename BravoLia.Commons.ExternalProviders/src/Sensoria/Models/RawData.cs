/*
 * Describes one block of raw samples for a session: its type, source, sampling period, sample
 * count, location, time span and a derived file name.
 */
using System;

namespace BravoLia.Commons.ExternalProviders.Sensoria.Models
{
    public class RawData
    {
        public int RawDataId { get; set; }

        public short RawDataTypeId { get; set; }

        public short SourceId { get; set; }

        public int SessionId { get; set; }

        public int SamplingPeriod { get; set; }

        public int NumberOfSamples { get; set; }

        public string Location { get; set; }

        public DateTimeOffset Start { get; set; }

        public DateTimeOffset End { get; set; }

        /// <summary>
        /// The name comes from RawDataId alone, so RawDataId 42 gives "42.csv"; a subclass can
        /// override it because it is virtual.
        /// </summary>
        public virtual string FileName
        {
            get { return $"{RawDataId}.csv"; }
        }
    }
}
