/*
 * Contract exposing step sensors as a sequence, with a reset and a lookup by name.
 */
using System.Collections.Generic;

namespace BravoLia.Runner.Commons.Abstractions
{
    public interface IStepSensorEnumerator
    {
        IEnumerable<IStepSensor> enumerator { get; }

        void Reset();

        IStepSensor GetStepSensorByName(string name);
    }
}
