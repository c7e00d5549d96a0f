/*
 * A plain property bag holding a ShowNotNow flag and a NextViewModelTypeName string, with no
 * behaviour of its own.
 */
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.TrainingPlans;

namespace BravoLia.Runner.Commons.ViewModels.Utilities
{
    public class SignInParameters
    {
        public bool ShowNotNow { get; set; }

        public string NextViewModelTypeName { get; set; }
    }
}
