/*
 * Builds a centred popup notification and hands it to the notification service. Chained With calls
 * record the header image and title, button titles and actions, footer visibility, appearance mode
 * and a growing list of content view models. Enqueue reads these fields once, so all With calls
 * must come before it. It builds the header, two footer buttons and footer, creates the
 * notification view model with a builder from the app locator, wraps it in EnqueueNotificationArgs
 * and queues it. Button actions are wrapped to run on the thread pool, and button colours come
 * from the app's PrimaryAppColor resource.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using Telravio.Core.Builder;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Notifications;
using Telravio.Core.Notifications.Enums;
using Telravio.Core.Notifications.Models;
using Telravio.Core.Notifications.ViewModels;

using Xamarin.Forms;

namespace GalneNix.Builder
{
    public class NotificationViewModelGenericBuilder
    {
        /// <summary>
        /// White in #RRGGBB form; used as the do button's text colour and the cancel button's
        /// background.
        /// </summary>
        private const string FooterButtonStaticTextColor = "#FFFFFF";
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly INotificationService _notificationService;

        /// <summary>
        /// Filled in call order by WithContentDescription and WithContentViewModel and handed as is
        /// to the notification view model, so content appears in the order it was added.
        /// </summary>
        private readonly IList<PropertyChangedHandlerBase> _contentViewModels;
        private string _headerImageSource;
        private string _headerTitle;
        private Action _cancelAction;
        private Action _doAction;
        private bool _isFooterVisible;
        private string _cancelButtonTitle;
        private string _doButtonTitle;
        private NotificationAppearanceMode _notificationAppearanceMode;

        /// <summary>
        /// The underlying Locator instance to create new Elements quickly.
        /// </summary>
        private readonly ILocator _locator;

        /// <summary>
        /// The built EnqueueNotificationArgs to be able to receive possible NotificationShownCallbackArgs (e. g. after cancel or do)
        /// </summary>
        public EnqueueNotificationArgs BuiltEnqueueNotificationArgs { get; set; }

        public NotificationViewModelGenericBuilder(ICommandFactoryService commandFactoryService, INotificationService notificationService)
        {
            // Taken from the app-wide locator when the builder is created; Enqueue uses it only to
            // create the CenteredNotificationViewModelBuilder.
            _locator = App.Locator;

            _notificationService = notificationService;
            _commandFactoryService = commandFactoryService;
            _contentViewModels = new List<PropertyChangedHandlerBase>();
        }

        /// <summary>
        /// Sets the headerImageSource to the builder to set on the PopupHeaderViewModel
        /// </summary>
        /// <param name="headerImageSource">The header image source.</param>
        /// <returns>ViewModelBuilder</returns>
        public NotificationViewModelGenericBuilder WithHeaderImageSource(string headerImageSource)
        {
            _headerImageSource = headerImageSource;
            return this;
        }

        /// <summary>
        /// Sets the header title to the builder to set on the PopupHeaderViewModel Title.
        /// </summary>
        /// <param name="headerTitle">The header title.</param>
        /// <returns>ViewModelBuilder</returns>
        public NotificationViewModelGenericBuilder WithHeaderTitle(string headerTitle)
        {
            _headerTitle = headerTitle;
            return this;
        }

        /// <summary>
        /// Sets the action to be done when the user pressed the cancel button.
        /// </summary>
        /// <param name="cancelAction">The cancel action.</param>
        /// <returns>ViewModelBuilder</returns>
        public NotificationViewModelGenericBuilder WithCancelAction(Action cancelAction)
        {
            // Captures the original action and wraps it so the resulting command starts it with
            // Task.Run and returns without waiting. The action therefore runs on a thread-pool
            // thread, not on the thread that executed the command.
            var actualCancelAction = cancelAction;
            cancelAction = () =>
            {
                Task.Run(actualCancelAction);
            };
            _cancelAction = cancelAction;
            return this;
        }

        /// <summary>
        /// Sets the action to be done when the user press the do button
        /// </summary>
        /// <param name="doAction">The do action.</param>
        /// <returns>ViewModelBuilder</returns>
        public NotificationViewModelGenericBuilder WithDoAction(Action doAction)
        {
            // Wrapped the same way as the cancel action: the command queues the action on the
            // thread pool and does not wait for it.
            var actualDoAction = doAction;
            doAction = () =>
            {
                Task.Run(actualDoAction);
            };
            _doAction = doAction;
            return this;
        }

        /// <summary>
        /// Sets the isFooterVisible value of the builder to chage the visibility of the footer of the notification, that contains buttons.
        /// </summary>
        /// <param name="isFootervisible">if set to <c>true</c> [is footervisible].</param>
        /// <returns>ViewModelBuilder</returns>
        public NotificationViewModelGenericBuilder WithIsFooterVisible(bool isFootervisible)
        {
            _isFooterVisible = isFootervisible;
            return this;
        }

        public NotificationViewModelGenericBuilder WithCancelButtonTitle(string cancelButtonTitle)
        {
            _cancelButtonTitle = cancelButtonTitle;
            return this;
        }

        public NotificationViewModelGenericBuilder WithDoButtonTitle(string doButtonTitle)
        {
            _doButtonTitle = doButtonTitle;
            return this;
        }

        /// <summary>
        /// Sets the content description viewModel to show inside the notification.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <returns>ViewModelBuilder</returns>
        public NotificationViewModelGenericBuilder WithContentDescription(string description)
        {
            // Each call appends another description block instead of replacing an earlier one.
            var descriptionContentViewModel = new DescriptionContentViewModelBuilder().WithDescriptionText(description).Build();
            _contentViewModels.Add(descriptionContentViewModel);

            return this;
        }

        /// <summary>
        /// Builds the viewModel and adds it into the Queue
        /// </summary>
        public void Enqueue()
        {
            var popupHeaderViewModel = new PopupHeaderViewModelBuilder().WithHeaderImageSource(_headerImageSource).WithTitle(_headerTitle).Build();

            const string footerButtonTextColor = FooterButtonStaticTextColor;

            // Reads the primary colour from the application resources; the cast fails if that
            // entry is not a Xamarin.Forms Color.
            var resourceDictionaryColor = (Color)App.Instance.Resources["PrimaryAppColor"];
            // Color channels are doubles from 0 to 1, scaled to 0-255 and truncated: 0.5 gives 127
            // and 1.0 gives 255.
            int red = (int)(resourceDictionaryColor.R * 255);
            int green = (int)(resourceDictionaryColor.G * 255);
            int blue = (int)(resourceDictionaryColor.B * 255);
            int alpha = (int)(resourceDictionaryColor.A * 255);

            // Formats the colour as #AARRGGBB with two upper-case hex digits per channel, so an
            // opaque colour with R=1, G=0.5 and B=0 becomes #FFFF7F00.
            string footerButtonBackgroundColor = string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", alpha, red, green, blue);

            // No command is created when no cancel action was set, so the button gets a null
            // command.
            var popupFooterButtonCancelCommand = _cancelAction == null ? null : CreateCommand(_cancelAction);
            // The cancel button inverts the do button's colours, showing primary-colour text on a
            // white background.
            var popupFooterButtonCancelViewModel = new PopupFooterButtonViewModelBuilder().WithText(_cancelButtonTitle).WithTextColor(footerButtonBackgroundColor).WithBackgroundColor(footerButtonTextColor).WithCommand(popupFooterButtonCancelCommand).Build();
            var popupFooterButtonDoCommand = _doAction == null ? null : CreateCommand(_doAction);
            var popupFooterButtonDoViewModel = new PopupFooterButtonViewModelBuilder().WithText(_doButtonTitle).WithTextColor(footerButtonTextColor).WithBackgroundColor(footerButtonBackgroundColor).WithCommand(popupFooterButtonDoCommand).Build();
            // Cancel fills the first footer slot and do fills the second; both buttons are built
            // even when the footer will be hidden.
            var popupFooterViewModel = new PopupFooterViewModelBuilder().WithPopupFooterButtonViewModel1(popupFooterButtonCancelViewModel).WithPopupFooterButtonViewModel2(popupFooterButtonDoViewModel).Build();

            // Footer visibility defaults to false, so the footer and its buttons are marked hidden
            // unless WithIsFooterVisible(true) was called.
            var notificationViewModel = _locator.CreateInstance<CenteredNotificationViewModelBuilder>()
                                                .WithIsVisible(true)
                                                .WithPopupHeaderViewModel(popupHeaderViewModel)
                                                .WithPopupFooterViewModel(popupFooterViewModel)
                                                .WithIsFooterVisible(_isFooterVisible)
                                                .WithContentViewModels(_contentViewModels)
                                                .Build();

            // The shown callback is an empty lambda. The appearance mode is the enum's default
            // value unless WithAppearanceMode was called.
            var builtLoginSelectEnqueueNotificationArgs = new EnqueueNotificationArgsBuilder().WithNotificationViewModel(notificationViewModel)
                                                                                         .WithNotificationShownCallback(ars =>
                                                                                         {
                                                                                         })
                                                                                         .WithAppearanceMode(_notificationAppearanceMode)
                                                                                         .Build();

            // Stored before queueing, so callers can read the args through
            // BuiltEnqueueNotificationArgs as soon as Enqueue returns.
            BuiltEnqueueNotificationArgs = builtLoginSelectEnqueueNotificationArgs;

            // The returned task is not awaited, so Enqueue does not wait for the service to queue
            // or show the notification.
            _notificationService.EnqueueNotificationAsync(builtLoginSelectEnqueueNotificationArgs);
        }
        private ICommand CreateCommand(Action actionToCreateCommandFrom)
        {
            return _commandFactoryService.Create(actionToCreateCommandFrom);
        }

        public NotificationViewModelGenericBuilder WithContentViewModel(PropertyChangedHandlerBase viewModel)
        {
            // Null view models are skipped, so this method never adds null to the content list.
            if (viewModel != null)
            {
                _contentViewModels.Add(viewModel);
            }

            return this;
        }

        public NotificationViewModelGenericBuilder WithAppearanceMode(NotificationAppearanceMode appearanceMode)
        {
            _notificationAppearanceMode = appearanceMode;
            return this;
        }
    }
}
