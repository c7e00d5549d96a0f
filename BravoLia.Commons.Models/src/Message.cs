using System;
namespace BravoLia.Commons.Models
{
    /// <summary>
    /// A chat-style message attached to a workout. The lowercase property names are part of its
    /// serialized shape.
    /// </summary>
    public class Message
    {
    
        /// <summary>
        /// Message identifier
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Timestamp on when the Message was sent
        /// </summary>
        public DateTimeOffset timestamp { get; set; }

        /// <summary>
        /// Sender user alias or identifier
        /// </summary>
        public string from { get; set; }

        /// <summary>
        /// Text message
        /// </summary>
        public string body { get; set; }

    }
}
