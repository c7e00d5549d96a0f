/*
 * Carries navigation data to activity editing: an item Guid and a NewActivity flag. Both are plain
 * settable properties with no validation.
 */
using System;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Models.Detail;
using BravoLia.Runner.Commons.Models.Proxies;
using FluentDateTime;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class FitnessActivityEditActivityViewModelParameters
    {
        public Guid ItemId { get; set; }
        public bool NewActivity { get; set; }
    }
}
