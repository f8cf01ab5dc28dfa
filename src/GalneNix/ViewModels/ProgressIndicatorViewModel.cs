/*
 * Holds the total step count and the current step for a progress indicator. SetStepFromPercentage
 * turns a fraction into a step on a scale of 0 to 100.
 */
using static GalneNix.Constants;
using GalneNix.Models;
using Telravio.Core.MVVM;

namespace GalneNix.ViewModels
{
    public class ProgressIndicatorViewModel : BaseViewModel
    {
        private int _stepsInTotal;
        private double _currentStep;

        public int StepsInTotal
        {
            get { return _stepsInTotal; }
            set { SetValue(ref _stepsInTotal, value); }
        }

        public double CurrentStep
        {
            get { return _currentStep; }
            set { SetValue(ref _currentStep, value); }
        }

        public void SetStepFromPercentage(double currentProgress)
        {
            // The fraction is scaled by 100 and truncated toward zero. For example, 0.456 gives
            // 45.6 and then 45. StepsInTotal is not changed here.
            var steps = (int) (currentProgress*100);
            CurrentStep = steps;
        }
    }
}
