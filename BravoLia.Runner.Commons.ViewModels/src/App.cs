/*
 * Sets up the MvvmCross application. It registers each creatable type whose name ends in "Service"
 * as a lazy singleton under its interfaces, registers one LanguageManager as ILanguageManager, and
 * loads the shared text resource. Only then does it set MainPageViewModel as the start screen, so
 * the start view model can resolve these registrations.
 */
using BravoLia.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using BravoLia.Runner.Commons.ViewModels;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            // You can also register lazy singleton with arbitrary type definitions.
            CreatableTypes().EndingWith("Service").AsInterfaces().RegisterAsLazySingleton();

            InitializeAppConfiguration();
            InitializeAppText();

            RegisterAppStart<MainPageViewModel>();
        }

        private void InitializeAppConfiguration()
        {
         

            var languageManager = new LanguageManager();
            Mvx.IoCProvider.RegisterSingleton<ILanguageManager>(languageManager);
        }

        private void InitializeAppText()
        {
            BravoLia.Commons.Models.TextLoader.Instance.LoadJsonFromResource("Shared.json", "Shared");
        }

    }

}
