// Stand-in for MvvmCross (not served here): the navigation service and the view presenter interface that a
// platform registers. Own code, written from the callers.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;

        Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;

        Task<bool> Navigate(Type viewModelType);

        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default(CancellationToken));
    }

    /// <summary>
    /// Loads the view model (constructor injection and lifecycle up to Start(), before the first await, so an
    /// unawaited call has run it on return) and then hands the request to the IMvxViewPresenter registered in
    /// the container at that moment. With no presenter registered nothing is shown and the result is true.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxViewModelLoader _viewModelLoader;

        public MvxNavigationService(IMvxViewModelLoader viewModelLoader)
        {
            _viewModelLoader = viewModelLoader;
        }

        public Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel
        {
            return Navigate(typeof(TViewModel));
        }

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        {
            var request = new MvxViewModelRequest(typeof(TViewModel));
            _viewModelLoader.LoadViewModel(request, param);
            return Show(request);
        }

        public Task<bool> Navigate(Type viewModelType)
        {
            var request = new MvxViewModelRequest(viewModelType);
            _viewModelLoader.LoadViewModel(request);
            return Show(request);
        }

        public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (Mvx.IoCProvider.TryResolve(out IMvxViewPresenter presenter))
            {
                return presenter.Close(viewModel);
            }
            return Task.FromResult(true);
        }

        private static Task<bool> Show(MvxViewModelRequest request)
        {
            if (Mvx.IoCProvider.TryResolve(out IMvxViewPresenter presenter))
            {
                return presenter.Show(request);
            }
            return Task.FromResult(true);
        }
    }
}

namespace MvvmCross.Presenters
{
    /// <summary>
    /// What a platform implements and registers (Mvx.IoCProvider.RegisterSingleton&lt;IMvxViewPresenter&gt;(..), or
    /// MvxSetup.CreateViewPresenter()) to show and close the views of view models. Show gets the loaded view model in
    /// request.ViewModelInstance; the presenter's views call the view model's View... callbacks.
    /// </summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);

        Task<bool> Close(IMvxViewModel viewModel);
    }
}
