using System;

namespace BravoLia.Runner.Commons.Models.Exceptions
{
    /// <summary>
    /// Class PrinovoException.
    /// Implements the <see cref="System.Exception" />
    /// </summary>
    /// <seealso cref="System.Exception" />
    public class PrinovoException : Exception
    {
        /// <summary>
        /// Base type for app exceptions. It has no message; only the type matters.
        /// </summary>
        public PrinovoException()
    : base()
        {
        }
    }
}
