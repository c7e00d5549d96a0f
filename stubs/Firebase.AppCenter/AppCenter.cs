// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes: nothing is sent; they keep what they are given.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string UserId { get; private set; }

        /// <summary>
        /// Start ignores the secret and the services here, unlike App Center, which starts those
        /// services; nothing is sent.
        /// </summary>
        public static void Start(string appSecret, params Type[] services) { }
        public static void SetUserId(string userId) { UserId = userId; }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static List<(string Name, IDictionary<string, string> Properties)> Events { get; } = new List<(string, IDictionary<string, string>)>();

        /// <summary>
        /// Events are only kept in memory here, where App Center queues them and sends them.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) => Events.Add((name, properties));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
    }

    public class ErrorAttachmentLog
    {
        public string Text { get; private set; }
        public string FileName { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) => new ErrorAttachmentLog { Text = text, FileName = fileName };
    }

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public static class Crashes
    {
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        public static List<(Exception Error, IDictionary<string, string> Properties, ErrorAttachmentLog[] Attachments)> Errors { get; } =
            new List<(Exception, IDictionary<string, string>, ErrorAttachmentLog[])>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments) =>
            Errors.Add((exception, properties, attachments));
    }
}
