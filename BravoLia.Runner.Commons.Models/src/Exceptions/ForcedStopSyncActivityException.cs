namespace BravoLia.Runner.Commons.Models.Exceptions
{
    /// <summary>
    /// Class ForcedStopSyncActivityException.
    /// Implements the <see cref="PrinovoException" />
    /// </summary>
    /// <seealso cref="PrinovoException" />
    internal class ForcedStopSyncActivityException : PrinovoException
    {
        /// <summary>
        /// Visible only inside this assembly. It signals by type, with no message.
        /// </summary>
        public ForcedStopSyncActivityException()
    : base()
        {
        }
    }
}
