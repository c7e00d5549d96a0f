using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xunit;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The screen of the device for the view model tests: keeps the view models that navigation shows, in order,
    /// and drops the ones that close themselves. Top is the screen in front.
    /// </summary>
    public class TestPresenter : IMvxViewPresenter
    {
        public List<IMvxViewModel> Shown { get; } = new List<IMvxViewModel>();

        public T Top<T>() where T : IMvxViewModel
        {
            return Assert.IsType<T>(Shown.Last());
        }

        public Task<bool> Show(MvxViewModelRequest request)
        {
            Shown.Add(request.ViewModelInstance);
            return Task.FromResult(true);
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            return Task.FromResult(Shown.Remove(viewModel));
        }
    }
}
