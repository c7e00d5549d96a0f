using System;
using Android.App;
using Android.Runtime;
using MvvmCross.Platforms.Android.Views;

namespace BravoLia.Runner.Android
{
    /// <summary>
    /// The application object: registers Setup and the shared MvvmCross App, which the splash
    /// screen then runs once.
    /// </summary>
    [Application]
    public class MainApplication : MvxAndroidApplication<Setup, BravoLia.Runner.Commons.ViewModels.App>
    {
        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
