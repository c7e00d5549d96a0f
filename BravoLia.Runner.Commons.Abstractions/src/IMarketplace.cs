using System;
using System.Threading.Tasks;

namespace BravoLia.Runner.Commons.Abstractions
{
    /// <summary>
    /// In-app purchase flow: Connect first, then buy, read the receipt and fulfill it, and
    /// Disconnect before the app ends.
    /// </summary>
    public interface IMarketplace
    {
        /// <summary>
        /// fetch product information and connect with market place
        /// returns true if max latency time meet before return results
        /// </summary>
        /// <returns></returns>
        Task<bool> Connect();

        /// <summary>
        /// Called when App Terminate and when view disappear, make sure UnSubscribe gets called before app terminate
        /// returns: pass if max latency time, else nothing if already occur in subsequent calls such as when a user don't stay n the view/control
        /// call pass to know that disconnect it from disappear event that makes this call awaitable
        /// </summary>
        /// <returns></returns>
        Task<bool> Disconnect();

        /// <summary>
        /// Call to fetch and purchase 1 year subscription
        /// </summary>
        /// <returns></returns>
        Task<string> Buy1Year(string username, Guid userid);

        /// <summary>
        /// Get receipt from app store
        /// </summary>
        /// <returns>Receipt JSON</returns>
        Task<string> GetRecipt1Year();

        /// <summary>
        /// Fulfill and complete purchase
        /// </summary>
        /// <param name="receipt">JsonWebSignature from playload recipt</param>
        /// <returns></returns>
        Task<bool> Fulfill1Year(string receipt);

        /// <summary>
        /// Get Price of product
        /// </summary>
        /// <returns></returns>
        Task<string> GetProductPrice();
    }
}
