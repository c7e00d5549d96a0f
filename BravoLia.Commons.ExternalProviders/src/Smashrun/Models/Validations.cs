/*
 * Lists of message strings grouped under distance, critical and pauseIndexes, carried on a
 * Session.
 */
using System.Collections.Generic;

namespace BravoLia.Commons.ExternalProviders.Smashrun.Models
{
    public class Validations
    {
        public List<string> distance { get; set; }
        public List<string> critical { get; set; }
        public List<string> pauseIndexes { get; set; }
    }
}
