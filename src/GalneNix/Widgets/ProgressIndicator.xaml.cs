/*
 * Draws a thin horizontal bar made of one small box per step. Boxes before the current step are
 * red and the rest are gray. Setting NumberOfSteps rebuilds every box from scratch using the
 * stored CurrentStep. Setting CurrentStep only recolours the boxes that already exist. If
 * CurrentStep is set before the step count, the value is still stored, and the later rebuild
 * applies it.
 */
using System.Linq;
using Telravio.Core.Logging;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public class ProgressIndicator : ContentView
    {
        /// <summary>
        /// Counts how many leading boxes are red. For example, with 5 steps and CurrentStep 2,
        /// boxes 0 and 1 are red and boxes 2 to 4 are gray.
        /// </summary>
        public static readonly BindableProperty CurrentStepProperty = BindableProperty.Create(nameof(CurrentStep), typeof(int), typeof(ProgressIndicator), default (int), BindingMode.OneWay, null, OnCurrentStepChanged);

        public int CurrentStep
        {
            get { return (int)GetValue(CurrentStepProperty); }
            set { SetValue(CurrentStepProperty, value); }
        }

        public static readonly BindableProperty NumberOfStepsProperty = BindableProperty.Create(nameof(NumberOfSteps), typeof(int), typeof(ProgressIndicator), default (int), BindingMode.OneWay, null, OnNumberOfStepsChanged);

        public int NumberOfSteps
        {
            get { return (int)GetValue(NumberOfStepsProperty); }
            set { SetValue(NumberOfStepsProperty, value); }
        }
        
        /// <summary>
        /// Holds the step boxes in order, so child index i is step i; the recolour loop depends on
        /// that order.
        /// </summary>
        public StackLayout ContainingStackLayout { get; private set; }

        public static readonly Color WorkedThroughColor = Color.Red;
        public static readonly Color StepNotWorkedThroughYetColor = Color.Gray;

        public ProgressIndicator()
        {
            // A height of 2 keeps the bar thin, and zero spacing puts the boxes edge to edge.
            ContainingStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Start, Spacing = 0};

            Content = ContainingStackLayout;
        }

        public static void OnNumberOfStepsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var progressIndicator = bindable as ProgressIndicator;

            if (progressIndicator == null)
            {
                Log.Error("Bindable object is not of expected type");
                return;
            }

            var childViews = progressIndicator.ContainingStackLayout;
            // Clearing first makes a new count replace the old boxes instead of adding to them.
            childViews.Children.Clear();

            // A count of zero or less leaves the bar empty.
            var numberOfSteps = (int)newValue;
            for (var createdStepViews = 0; createdStepViews < numberOfSteps; createdStepViews++)
            {
                var boxView = CreateStepView(BackgroundColorToApply(progressIndicator, createdStepViews));
                childViews.Children.Add(boxView);
            }
        }


        /// <summary>
        /// Each box gets a fixed width of 3.8 and Start alignment, so boxes are not stretched to
        /// fill the row.
        /// </summary>
        public static BoxView CreateStepView(Color backgroundColorToApply)
        {
            return new BoxView
            {
                BackgroundColor        = backgroundColorToApply, 
                VerticalOptions        = LayoutOptions.StartAndExpand, 
                HorizontalOptions      = LayoutOptions.Start,
                WidthRequest           = 3.8
            };
        }

        private static Color BackgroundColorToApply(ProgressIndicator progressIndicator, int createdStepViews)
        {
            var currentStep         = progressIndicator.CurrentStep;
            // Because the test is >=, the box whose index equals CurrentStep stays gray.
            var backgroundColorToApply = createdStepViews >= currentStep ? StepNotWorkedThroughYetColor : WorkedThroughColor;
            return backgroundColorToApply;
        }


        public static void OnCurrentStepChanged(BindableObject bindableObject, object previouslySelected, object newValue)
        {
            var progressIndicator = bindableObject as ProgressIndicator;

            if (progressIndicator == null)
            {
                Log.Error("Cannot process change of current step, bindable object is of wrong type");
                return;
            }

            var newStepNumber = (int)newValue;

            // With 5 steps, only values up to 4 get past this check. A rejected value is still
            // stored in the property and is used by the next rebuild.
            if (newStepNumber >= progressIndicator.NumberOfSteps)
            {
                Log.Error("A step was selected, that is greater as the number of steps in total");
                return;
            }

            var childViews = progressIndicator.ContainingStackLayout.Children;
            // Loops over the boxes that exist rather than NumberOfSteps, so it recolours exactly
            // what the last rebuild created.
            for (var i = 0; i < childViews.Count; i++)
            {
                var backgroundColorToApply = BackgroundColorToApply(progressIndicator, i);
                childViews.ElementAt(i).BackgroundColor = backgroundColorToApply;
            }
        }
    }
}
