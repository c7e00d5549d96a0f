namespace BravoLia.Runner.Commons.Models.Exceptions
{
    /// <summary>
    /// Class PrinovoUserIsGoneException.
    /// Implements the <see cref="PrinovoException" />
    /// </summary>
    /// <seealso cref="PrinovoException" />
    public class PrinovoUserIsGoneException : PrinovoException
    {
        /// <summary>
        /// Carries no message, so callers tell it apart by type alone.
        /// </summary>
        public PrinovoUserIsGoneException()
    : base()
        {
        }
    }
}
