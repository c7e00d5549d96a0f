/*
 * States of a run, numbered from 1, so the default value 0 matches none.
 */
namespace BravoLia.Runner.Commons.Models.Running
{
	public enum RunningStatus
	{
		STATUS_RUNNING = 1,
		STATUS_SUSPENDED = 2,
		STATUS_PAUSED = 3,
		STATUS_COMPLETED = 4
	}
}
