using GalneNix;
using System;
using Xamarin.Forms;

namespace GalneNix
{
    /// <summary>
    ///  Class for Viewmodels
    /// </summary>
    public static class ApperanceHandle
    {
        /// <summary>
        /// Attached property, default false; setting it to true on a page forwards Appearing and
        /// Disappearing to its view model.
        /// </summary>
        public static readonly BindableProperty AppearingProperty = BindableProperty.CreateAttached(
            propertyName: "Appearing",
            returnType: typeof(bool),
            declaringType: typeof(ApperanceHandle),
            defaultValue: false,
            propertyChanging: OnAppearingChanging);

        public static bool GetAppearing(BindableObject bindable)
        {
            return (bool)bindable.GetValue(AppearingProperty);
        }

        public static void SetAppearing(BindableObject bindable, bool value)
        {
            bindable.SetValue(AppearingProperty, value);
        }


        /// <summary>
        /// Fires before the value is stored, so subscriptions follow the incoming value; it only
        /// has an effect on a Page, and any other bindable object is ignored.
        /// </summary>
        private static void OnAppearingChanging(BindableObject bindable, object oldValue, object newValue)
        {
            //if the property is being attached to an object other than a Page, bail
            if (!(bindable is Page view))
                return;

            //if old and new are the same, bail
            if (((bool)oldValue) == ((bool)newValue))
                return;

            //if the property is being enabled, subscribe to the event
            if ((bool)newValue == true)
            {
                // Detaching first keeps a repeated enable from adding a second handler, which
                // would make the view model get each event twice.
                view.Appearing -= OnAppearingAsync;
                view.Disappearing -= OnDisappearingAsync;

                view.Appearing += OnAppearingAsync;
                view.Disappearing += OnDisappearingAsync;
            }
            else //otherwise unsubscribe
            {
                view.Appearing -= OnAppearingAsync;
                view.Disappearing -= OnDisappearingAsync;
            }
        }

        //event is async void since there's no other practical way to trigger an async method in response to the event
        private static async void OnAppearingAsync(object sender, EventArgs e)
        {
            // If the view is not visual, we can't do anything
            if (!(sender is VisualElement view))
                return;

            // A binding context set after the page appears is picked up on the next Appearing,
            // because it is read at event time.
            if (!(view.BindingContext is IHandleViewAppearing viewModel))
                return;

            viewModel?.OnViewAppearing(view);
        }

        //event is async void since there's no other practical way to trigger an async method in response to the event
        private static async void OnDisappearingAsync(object sender, EventArgs e)
        {
            // If the view is not visual, we can't do anything
            if (!(sender is VisualElement view))
                return;

            // A view model can implement only one of the two interfaces, and the other event is
            // then ignored.
            if (!(view.BindingContext is IHandleViewDisappearing viewModel))
                return;

            viewModel?.OnViewDisappearing(view);
        }
    }
}
