// Stand-in for MvvmCross (not served here): property change notification, view models and their lifecycle,
// the view model loader, the application with its CreatableTypes() and app start. Own code, written from the callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// INotifyPropertyChanged base. Events are raised on the calling thread (there is no user
    /// interface thread in this host); the Task results are complete when the event has run.
    /// </summary>
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Without a user interface thread the events are raised on the calling thread either way.</summary>
        public void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value)
        {
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            if (!(body is MemberExpression member))
            {
                throw new ArgumentException("The expression must name a property, as in () => Name", nameof(property));
            }
            return RaisePropertyChanged(member.Member.Name);
        }

        public Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
            return Task.CompletedTask;
        }

        /// <summary>An empty property name tells listeners that every property may have changed.</summary>
        public Task RaiseAllPropertiesChanged()
        {
            return RaisePropertyChanged(string.Empty);
        }

        /// <summary>Stores the value and raises PropertyChanged when it differs from the stored one.</summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>
    /// Lifecycle, in the order the loader calls it: constructor (with injection), public parameterless
    /// Init() methods, Prepare(), Prepare(parameter), Initialize(), Start(). The View... callbacks are
    /// called by the platform's views.
    /// </summary>
    public interface IMvxViewModel
    {
        void Prepare();

        Task Initialize();

        void Start();

        void ViewCreated();

        void ViewAppearing();

        void ViewAppeared();

        void ViewDisappearing();

        void ViewDisappeared();

        void ViewDestroy(bool viewFinishing = true);
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void Prepare()
        {
        }

        public virtual Task Initialize()
        {
            return Task.CompletedTask;
        }

        public virtual void Start()
        {
        }

        public virtual void ViewCreated()
        {
        }

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDisappearing()
        {
        }

        public virtual void ViewDisappeared()
        {
        }

        public virtual void ViewDestroy(bool viewFinishing = true)
        {
        }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    /// <summary>What a presenter is asked to show: the view model type and, from navigation, the loaded instance.</summary>
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public interface IMvxViewModelLoader
    {
        /// <summary>Constructs the request's view model and runs its lifecycle up to and including Start().</summary>
        IMvxViewModel LoadViewModel(MvxViewModelRequest request);

        /// <summary>As LoadViewModel(request), with Prepare(parameter) after Prepare().</summary>
        IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter parameter);
    }

    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        private readonly IMvxIoCProvider _ioCProvider;

        public MvxViewModelLoader(IMvxIoCProvider ioCProvider)
        {
            _ioCProvider = ioCProvider;
        }

        public IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            return Load(request, viewModel => { });
        }

        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter parameter)
        {
            return Load(request, viewModel => ((IMvxViewModel<TParameter>)viewModel).Prepare(parameter));
        }

        private IMvxViewModel Load(MvxViewModelRequest request, Action<IMvxViewModel> prepareParameter)
        {
            if (request?.ViewModelType == null)
            {
                throw new ArgumentNullException(nameof(request), "No view model type to load");
            }
            var viewModel = (IMvxViewModel)_ioCProvider.IoCConstruct(request.ViewModelType);
            CallInitMethods(viewModel);
            viewModel.Prepare();
            prepareParameter(viewModel);
            viewModel.Initialize().GetAwaiter().GetResult();
            viewModel.Start();
            request.ViewModelInstance = viewModel;
            return viewModel;
        }

        /// <summary>The older convention: every public parameterless instance method named Init is called.</summary>
        private static void CallInitMethods(IMvxViewModel viewModel)
        {
            var initMethods = viewModel.GetType()
                .GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == "Init" && m.GetParameters().Length == 0);
            foreach (var initMethod in initMethods)
            {
                try
                {
                    (initMethod.Invoke(viewModel, null) as Task)?.GetAwaiter().GetResult();
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>The concrete classes with a public constructor in the assembly of the application class.</summary>
        protected IEnumerable<Type> CreatableTypes()
        {
            return GetType().Assembly.CreatableTypes();
        }

        /// <summary>Registers the IMvxAppStart that navigates to TViewModel.</summary>
        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(() => new MvxAppStart<TViewModel>(Mvx.IoCProvider.Resolve<IMvxNavigationService>()));
        }
    }

    /// <summary>The host calls StartAsync once the setup is initialized, to show the first screen.</summary>
    public interface IMvxAppStart
    {
        bool IsStarted { get; }

        Task StartAsync();
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        public MvxAppStart(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public bool IsStarted { get; private set; }

        public async Task StartAsync()
        {
            IsStarted = true;
            await _navigationService.Navigate<TViewModel>();
        }
    }
}
