// Stand-in for MvvmCross (not served here): the navigation service and the view presenter interface that a
// platform registers. Own code, written from the callers.
using System;
using System.Linq;
using System.Reflection;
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
    /// unawaited call has run it on return) and then hands it to the IMvxViewPresenter registered in the container
    /// at that moment. With no presenter registered nothing is shown and the result is true.
    /// </summary>
    internal class MvxNavigationService : IMvxNavigationService
    {
        public Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel
        {
            return Navigate(typeof(TViewModel));
        }

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        {
            return Show(Load(typeof(TViewModel), viewModel => ((IMvxViewModel<TParameter>)viewModel).Prepare(param)));
        }

        public Task<bool> Navigate(Type viewModelType)
        {
            return Show(Load(viewModelType, viewModel => { }));
        }

        public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Mvx.IoCProvider.TryResolve(out IMvxViewPresenter presenter) ? presenter.Close(viewModel) : Task.FromResult(true);
        }

        private static Task<bool> Show(IMvxViewModel viewModel)
        {
            var request = new MvxViewModelRequest(viewModel.GetType()) { ViewModelInstance = viewModel };
            return Mvx.IoCProvider.TryResolve(out IMvxViewPresenter presenter) ? presenter.Show(request) : Task.FromResult(true);
        }

        /// <summary>
        /// Constructs the view model and runs its lifecycle: the older convention first (every public
        /// parameterless instance method named Init), then Prepare(parameter), Initialize() and Start().
        /// </summary>
        internal static IMvxViewModel Load(Type viewModelType, Action<IMvxViewModel> prepare)
        {
            var viewModel = (IMvxViewModel)Mvx.Container.IoCConstruct(viewModelType);
            var initMethods = viewModelType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == "Init" && m.GetParameters().Length == 0);
            foreach (var initMethod in initMethods)
            {
                initMethod.Invoke(viewModel, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            prepare(viewModel);
            viewModel.Initialize().GetAwaiter().GetResult();
            viewModel.Start();
            return viewModel;
        }
    }
}

namespace MvvmCross.Presenters
{
    /// <summary>
    /// What a platform implements and registers (Mvx.IoCProvider.RegisterSingleton&lt;IMvxViewPresenter&gt;(..)) to
    /// show and close the views of view models. Show gets the loaded view model in request.ViewModelInstance.
    /// </summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);

        Task<bool> Close(IMvxViewModel viewModel);
    }
}
