/*
 * Links an image Uri to a fitness activity by its id, plus string key/value metadata.
 */
using System;
using System.Collections.Generic;

namespace BravoLia.Commons.Models
{
    public class FitnessImage
    {
        public Uri Uri { get; set; }
        public Guid FitnessActivityId { get; set; }

        public List<KeyValuePair<string, string>> metadata { get; set; }
    }
}
