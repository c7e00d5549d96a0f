/*
 * Contract for a named step counter exposing its current count and last event time, with
 * initialize, start, stop and reset.
 */
using System;

namespace BravoLia.Runner.Commons.Abstractions
{
    public interface IStepSensor
    {
        string DeviceName { get; }

        int CurrentStepCount { get; }

        DateTime LastEventDateTime { get; }

        bool Initialize();

        void Start();

        void Stop();

        void Reset();
    }
}
