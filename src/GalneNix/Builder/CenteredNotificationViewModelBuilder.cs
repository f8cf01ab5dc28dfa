/*
 * Builds CenteredNotificationViewModel instances through the app's service locator instead of
 * calling a constructor. The builder keeps only a weak reference to App.Locator, captured when the
 * builder is constructed, and Build reads it again on each call. The With methods store a header,
 * a footer, the content view models and two visibility flags, which Build then copies onto the
 * created instance.
 */
using System;
using System.Collections.Generic;
using Telravio.Core.MVVM;
using Telravio.Core.Notifications.ViewModels;

namespace GalneNix.Builder
{
    public class CenteredNotificationViewModelBuilder
    {
        private bool _isVisible;
        private WeakReference<ILocator> _locator;
        private PopupHeaderViewModel _popupHeaderViewModel;
        private PopupFooterViewModel _popupFooterViewModel;
        private IEnumerable<PropertyChangedHandlerBase> _contentViewModels;
        /// <summary>
        /// The footer is visible by default, unlike the notification itself, whose flag starts
        /// false until WithIsVisible is called.
        /// </summary>
        private bool _isFooterVisible = true;

        public CenteredNotificationViewModelBuilder()
        {
            _locator = new WeakReference<ILocator>(App.Locator);
        }

        public CenteredNotificationViewModel Build()
        {
            ILocator locator;
            // TryGetTarget leaves locator null when the referenced locator has been collected or
            // was null when captured; Build then returns null instead of a view model, so callers
            // must check the result.
            _locator.TryGetTarget(out locator);
            if (locator == null)
            {
                return null;
            }

            var centeredNotificationViewModel = locator.CreateInstance<CenteredNotificationViewModel>();
            
            centeredNotificationViewModel.IsVisible = _isVisible;
            centeredNotificationViewModel.PopupHeaderViewModel = _popupHeaderViewModel;
            centeredNotificationViewModel.PopupFooterViewModel = _popupFooterViewModel;
            centeredNotificationViewModel.IsFooterVisible = _isFooterVisible;
            centeredNotificationViewModel.ContentViewModels = _contentViewModels;

            return centeredNotificationViewModel;
        }

        public CenteredNotificationViewModelBuilder WithIsVisible(bool isVisible)
        {
            _isVisible = isVisible;
            return this;
        }

        public CenteredNotificationViewModelBuilder WithIsFooterVisible(bool isVisible)
        {
            _isFooterVisible = isVisible;
            return this;
        }

        public CenteredNotificationViewModelBuilder WithPopupHeaderViewModel(PopupHeaderViewModel popupHeaderViewModel)
        {
            _popupHeaderViewModel = popupHeaderViewModel;
            return this;
        }

        public CenteredNotificationViewModelBuilder WithPopupFooterViewModel(PopupFooterViewModel popupFooterViewModel)
        {
            _popupFooterViewModel = popupFooterViewModel;
            return this;
        }

        public CenteredNotificationViewModelBuilder WithContentViewModels(IEnumerable<PropertyChangedHandlerBase> contentViewModels)
        {
            _contentViewModels = contentViewModels;
            return this;
        }
    }
}
