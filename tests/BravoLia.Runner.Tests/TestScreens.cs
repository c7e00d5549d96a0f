using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Runner.Commons.Abstractions;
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

    /// <summary>The dialogs of the device: keeps the messages shown and answers every confirmation with ConfirmAnswer.</summary>
    public class TestUserInteraction : IUserInteraction
    {
        public List<string> Messages { get; } = new List<string>();

        public bool ConfirmAnswer { get; set; } = true;

        public void Alert(string message, Action done = null, string title = "", string okButton = "OK")
        {
            Messages.Add(message);
            done?.Invoke();
        }

        public Task AlertAsync(string message, string title = "", string okButton = "OK")
        {
            Messages.Add(message);
            return Task.CompletedTask;
        }

        public void Confirm(string message, Action<bool> answer, string title = null, string okButton = "OK", string cancelButton = "Cancel")
        {
            Messages.Add(message);
            answer(ConfirmAnswer);
        }

        public Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel")
        {
            Messages.Add(message);
            return Task.FromResult(ConfirmAnswer);
        }

        public void ConfirmWithNeutral(string message, Action<int> answer, string title, string positiveButton, string negativeButton, string neutralButton)
        {
            Messages.Add(message);
            answer(ConfirmAnswer ? 1 : 0);
        }

        public Task<int> ConfirmWithNeutralAsync(string message, string title, string positiveButton, string negativeButton, string neutralButton)
        {
            Messages.Add(message);
            return Task.FromResult(ConfirmAnswer ? 1 : 0);
        }

        public void ToastNotification(string message, string title, string groupId)
        {
            Messages.Add(message);
        }
    }
}
