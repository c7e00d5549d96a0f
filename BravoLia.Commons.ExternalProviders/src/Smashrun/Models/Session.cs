/*
 * Activity model that is serialized as the POST body for a new Smashrun activity and deserialized
 * from the reply. The camelCase property names are kept because Newtonsoft writes them as JSON
 * keys exactly as spelled.
 */
using System;
using System.Collections.Generic;

namespace BravoLia.Commons.ExternalProviders.Smashrun.Models
{
    /// <summary>
    /// https://developer.smashrun.com/docs/api-object-model#activity-model
    /// </summary>
    public class Session
    {
        /// <summary>
        /// Usually left null on outgoing activities; the proxy reads this list from the response
        /// and returns its first element.
        /// </summary>
        public List<int> activityIds { get; set; }
        public Validations validations { get; set; }
        public string activityType { get; set; }
        public DateTimeOffset startDateTimeLocal { get; set; }
        public double duration { get; set; }
        public double distance { get; set; }
        public string notes { get; set; }
        public string terrain { get; set; }
        public string howFelt { get; set; }
        /// <summary>
        /// Unset nullable members are written as JSON null, while non-nullable duration and
        /// distance always send a number, 0 by default.
        /// </summary>
        public double? bodyWeight { get; set; }
        public string weatherType { get; set; }
        public double? temperature { get; set; }
        public int? humidity { get; set; }
        public int? windSpeed { get; set; }
        public int? heartRateMax { get; set; }
        public int? heartRateAverage { get; set; }
        public int? cadenceMax { get; set; }
        public int? cadenceAverage { get; set; }
        public List<string> recordingKeys { get; set; }
        public List<List<double>> recordingValues { get; set; }
        public List<int> pauseIndexes { get; set; }
        public List<Lap> laps { get; set; }
        public List<Song> songs { get; set; }
        public List<HeartRateRecovery> heartRateRecovery { get; set; }
        public string externalId { get; set; }
        public string appVersion { get; set; }

        public string deviceType { get; set; }
    }   
}
