/*
 * Assembles an InAppNotificationViewModel through chained calls. Every confirmation or dismiss
 * command is wrapped so that it first runs the default dismiss action and then the given command
 * if it can execute. The Action overloads turn an action into a command that enqueues it on the
 * command execution service. The style decides which parts are shown, and Build falls back to a
 * plain default-dismiss command when no dismiss command was set.
 */
using System;
using System.Windows.Input;
using Telravio.Core.Builder;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Services;
using GalneNix.Models;
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class InAppNotificationViewModelBuilder
    {
        private readonly ICommandFactoryService _commandFactoryService;
        private string _title;
        private string _confirmationButtonText;
        private string _descriptionText;
        private bool _isTitleVisible;
        private bool _isVolumeSliderVisible;
        private bool _isConfirmationButtonVisible;
        private bool _isDescriptionVisible;
        private bool _isVisible;
        private ICommand _confirmationCommand;
        private ICommand _dismissCommand;
        /// <summary>
        /// Runs before every wrapped command and also backs the fallback dismiss command, so it
        /// must not be null once a wrapped command is executed.
        /// </summary>
        private Action _defaultDismissAction;
        private readonly ICommandExecutionService _commandExecutionService;
        private InAppNotificationStyle _inAppNotificationStyle;

        public InAppNotificationViewModelBuilder(ICommandFactoryService commandFactoryService, ICommandExecutionService commandExecutionService, Action defaultDismissAction)
        {
            _commandExecutionService = commandExecutionService;
            _commandFactoryService = commandFactoryService;
            _defaultDismissAction = defaultDismissAction;
        }

        public InAppNotificationViewModel Build()
        {
            return new InAppNotificationViewModel
            {
                Title = _title,
                ConfirmationButtonText = _confirmationButtonText,
                DescriptionText = _descriptionText,
                IsConfirmationButtonVisible = _isConfirmationButtonVisible,
                IsTitleVisible = _isTitleVisible,
                IsDescriptionVisible = _isDescriptionVisible,
                IsVolumeSliderVisible = _isVolumeSliderVisible,
                IsVisible = _isVisible,
                ConfirmationCommand = _confirmationCommand,
                DismissCommand = _dismissCommand ?? _commandFactoryService.Create(_defaultDismissAction),
                InAppNotificationStyle = _inAppNotificationStyle
            };
        }

        public InAppNotificationViewModelBuilder WithContent(ShowNotificationArgs notificationContent)
        {
            // WithStyle comes after the text and command setters and only turns flags on; the
            // whole notification is then marked visible.
            return WithTitle(notificationContent.Title)
                .WithDescription(notificationContent.BodyText)
                .WithConfirmationButtonText(notificationContent.ActionText)
                .WithConfirmationCommand(notificationContent.ActionToExecute)
                .WithDismissCommand(notificationContent.DismissAction)
                .WithStyle(notificationContent.NotificationStyle)
                .WithVisibility(true);
        }

        public InAppNotificationViewModelBuilder WithStyle(InAppNotificationStyle style)
        {
            _inAppNotificationStyle = style;
            // The cases are Info, which shows the description; Action, which shows the button,
            // title and description; and both volume styles, which show those three plus the
            // slider. Any other style is only stored. Flags set here are never turned off again.
            switch (style)
            {
                case InAppNotificationStyle.Info:
                    return WithDescriptionVisibility(true);
                case InAppNotificationStyle.Action:
                    return WithConfirmationButtonVisibility(true)
                        .WithTitleVisibility(true)
                        .WithDescriptionVisibility(true);
                case InAppNotificationStyle.DeviceVolumeLow:
                case InAppNotificationStyle.DeviceVolumeHigh:
                    return WithConfirmationButtonVisibility(true)
                        .WithTitleVisibility(true)
                        .WithDescriptionVisibility(true)
                        .WithVolumeSliderVisibility(true);
                default:
                    return this;
            }
        }

        public InAppNotificationViewModelBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public InAppNotificationViewModelBuilder WithDescription(string descriptionText)
        {
            _descriptionText = descriptionText;
            return this;
        }

        public InAppNotificationViewModelBuilder WithConfirmationButtonText(string text)
        {
            _confirmationButtonText = text;
            return this;
        }

        public InAppNotificationViewModelBuilder WithTitleVisibility(bool boolValue)
        {
            _isTitleVisible = boolValue;
            return this;
        }

        public InAppNotificationViewModelBuilder WithDescriptionVisibility(bool boolValue)
        {
            _isDescriptionVisible = boolValue;
            return this;
        }

        public InAppNotificationViewModelBuilder WithVolumeSliderVisibility(bool boolValue)
        {
            _isVolumeSliderVisible = boolValue;
            return this;
        }

        public InAppNotificationViewModelBuilder WithConfirmationButtonVisibility(bool boolValue)
        {
            _isConfirmationButtonVisible = boolValue;
            return this;
        }

        public InAppNotificationViewModelBuilder WithVisibility(bool boolValue)
        {
            _isVisible = boolValue;
            return this;
        }

        public InAppNotificationViewModelBuilder WithConfirmationCommand(ICommand command)
        {
            // The wrapping happens when the command is set, so pressing confirm first closes the
            // notification through the default dismiss action.
            _confirmationCommand = CreateCommandWithDismissal(command);
            return this;
        }

        public InAppNotificationViewModelBuilder WithConfirmationCommand(Action action)
        {
            // A null action leaves the confirmation command unchanged.
            if (action == null)
                return this;

            // The action is not run directly: a tap builds an enqueable command around it and
            // hands it to the execution service without awaiting the returned task.
            Action enqueCommand = () =>
            {
                var command = new EnqueableCommandBuilder()
                    .WithBody(action)
                    .Build();
                _commandExecutionService.EnqueueAsync(command);
            };
            var confirmationCommand = _commandFactoryService.Create(enqueCommand);
            // Going through the ICommand overload also adds the dismissal wrapper, so a tap runs
            // the default dismiss, checks CanExecute and then enqueues the action.
            return WithConfirmationCommand(confirmationCommand);
        }

        public InAppNotificationViewModelBuilder WithDismissCommand(ICommand command)
        {
            _dismissCommand = CreateCommandWithDismissal(command);
            return this;
        }

        public InAppNotificationViewModelBuilder WithDismissCommand(Action action)
        {
            Action enqueCommand = () =>
            {
                var command = new EnqueableCommandBuilder()
                    .WithBody(action)
                    .Build();
                _commandExecutionService.EnqueueAsync(command);
            };

            // A null action leaves the dismiss command unset, so Build uses the default one.
            if (action == null)
                return this;

            var dismissCommand = _commandFactoryService.Create(enqueCommand);
            return WithDismissCommand(dismissCommand);
        }

        private ICommand CreateCommandWithDismissal(ICommand command)
        {
            // Example: when the wrapped command runs, the default dismiss action runs first, and
            // the inner command runs afterwards only if CanExecute(null) returns true.
            return _commandFactoryService.Create(() =>
            {
                _defaultDismissAction();
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
            });
        }
    }
}
