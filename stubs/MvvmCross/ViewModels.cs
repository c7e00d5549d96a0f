// Stand-in for MvvmCross (not served here): view models with property change notification and their lifecycle,
// the application with its CreatableTypes() and app start. Own code, written from the callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Lifecycle, in the order navigation calls it: constructor (with injection), public parameterless
    /// Init() methods, Prepare(parameter), Initialize(), Start().
    /// </summary>
    public interface IMvxViewModel
    {
        Task Initialize();

        void Start();

        /// <summary>The platform's view calls it as it starts to show the view model.</summary>
        void ViewAppearing();

        /// <summary>The platform's view calls it once it is shown, in front.</summary>
        void ViewAppeared();

        /// <summary>The platform's view calls it as it is destroyed; viewFinishing is false when it is only recreated.</summary>
        void ViewDestroy(bool viewFinishing = true);
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    /// <summary>
    /// Raises PropertyChanged on the calling thread (there is no user interface thread in this host); the Task
    /// results are complete when the event has run. The View... callbacks are called by the platform's views.
    /// </summary>
    public abstract class MvxViewModel : IMvxViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Without a user interface thread the events are raised on the calling thread either way.</summary>
        public void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value)
        {
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            RaisePropertyChanged(((MemberExpression)body).Member.Name);
            return Task.CompletedTask;
        }

        /// <summary>An empty property name tells listeners that every property may have changed.</summary>
        public Task RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(string.Empty);
            return Task.CompletedTask;
        }

        /// <summary>Stores the value and raises PropertyChanged when it differs from the stored one.</summary>
        protected void SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(storage, value))
            {
                storage = value;
                RaisePropertyChanged(propertyName);
            }
        }

        public virtual Task Initialize()
        {
            return Task.CompletedTask;
        }

        public virtual void Start()
        {
        }

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDestroy(bool viewFinishing = true)
        {
        }

        private void RaisePropertyChanged(string whichProperty)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
        }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    /// <summary>
    /// What a presenter is asked to show: the view model that navigation has loaded. A platform view (a pager
    /// page) may instead name only the type of view model to load.
    /// </summary>
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest()
        {
        }

        public MvxViewModelRequest(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; set; }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    /// <summary>What a platform's setup creates and initializes: it registers the services and the app start.</summary>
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
            return GetType().Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Length > 0);
        }

        /// <summary>Registers the IMvxAppStart that navigates to TViewModel.</summary>
        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
        }
    }

    /// <summary>The host calls StartAsync once the application is initialized, to show the first screen.</summary>
    public interface IMvxAppStart
    {
        Task StartAsync();
    }

    internal class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public Task StartAsync()
        {
            return Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TViewModel>();
        }
    }
}
