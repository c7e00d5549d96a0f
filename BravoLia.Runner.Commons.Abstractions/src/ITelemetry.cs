/*
 * Contract for telemetry tied to a user id: named events carrying zero, one or two name and value
 * dimensions, screen views, and exceptions with property and attachment dictionaries.
 */
using System;
using System.Collections.Generic;

namespace BravoLia.Runner.Commons.Abstractions
{
    public interface ITelemetry
    {
        void SetUserId(string userId);

        void SendEvent(string eventName);
        void SendEvent(string eventName, string dimName1, string dimValue1);
        void SendEvent(string eventName, string dimName1, string dimValue1, string dimName2, string dimValue2);

        void SendView(string screenName);

        void SendException(Exception e, IDictionary<string, string> properties, IDictionary<string, string> attachments);
    }
}
