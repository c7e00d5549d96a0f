/*
 * Settings screen view model with nothing beyond its BaseViewModel setup.
 */
using BravoLia.Runner.Commons.Models;
using MvvmCross.Commands;

namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    public class MusicSettingsViewModel : BaseViewModel
    {
        public MusicSettingsViewModel() : base("Settings.json")
        {
        }
    }
}
