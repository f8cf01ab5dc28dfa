/*
 * Builds a ProgressIndicatorViewModel from a total step count and the current step, copying both
 * into the view model as given.
 */
using GalneNix.Models;
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class ProgressIndicatorViewModelBuilder
    {
        private int _stepsInTotal;
        private int _currentStep;
        /// <summary>
        /// Neither value is checked against the other; unset values stay 0, which yields a view
        /// model showing step 0 of 0.
        /// </summary>
        public ProgressIndicatorViewModel Build()
        {
            return new ProgressIndicatorViewModel
            {
                StepsInTotal = _stepsInTotal,
                CurrentStep = _currentStep
            };
        }

        public ProgressIndicatorViewModelBuilder WithStepsInTotal(int stepsInTotal)
        {
            _stepsInTotal = stepsInTotal;
            return this;
        }

        public ProgressIndicatorViewModelBuilder WithCurrentStep(int currentStep)
        {
            _currentStep = currentStep;
            return this;
        }
    }
}
