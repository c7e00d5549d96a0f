/*
 * Contract with one method to ask for an app rating, returning a bool.
 */
namespace BravoLia.Runner.Commons.Abstractions
{
    public interface IStoreManager
    {
        bool RateThisApp();
    }
}
