/*
 * Configures a SliderViewModel. The command factory goes to the constructor, and every other
 * setting is copied onto properties in Build. Values are stored as ints: the double overload of
 * WithValue truncates before delegating to the int overload, and Build raises any value below the
 * minimum up to it.
 */
using System;
using Telravio.Core.MVVM.Services;
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class SliderViewModelBuilder
    {
        private int _value;
        private ICommandFactoryService _commandFactoryService;
        private string _title;
        private string _decreaseImageSource;
        private string _increaseImageSource;
        private string _increaseExplanationText;
        private string _decreaseExplanationText;
        private int _minValue;
        private int _maxValue;
        /// <summary>
        /// Passed to the view model as OnValueChanged; null unless set.
        /// </summary>
        private Action<double> _onVolumeValueChanged;
        /// <summary>
        /// An unset step size is 0.
        /// </summary>
        private int _stepSize;

        /// <summary>
        /// Defaults to false, so a slider built without WithVisibility(true) starts with IsVisible
        /// false.
        /// </summary>
        private bool _isVisible;

        public SliderViewModel Build()
        {
            return new SliderViewModel(_commandFactoryService)
            {
                Value = Math.Max(_minValue, _value),
                OnValueChanged = _onVolumeValueChanged,
                StepSize = _stepSize,
                Title = _title,
                DecreaseImageSource = _decreaseImageSource,
                IncreaseImageSource = _increaseImageSource,
                IncreaseExplanationText = _increaseExplanationText,
                DecreaseExplanationText = _decreaseExplanationText,
                MinimumValue = _minValue,
                MaximumValue = _maxValue,
                IsVisible = _isVisible
            };
        }

        public SliderViewModelBuilder WithValue (double value)
        {
            // The cast truncates toward zero: 3.9 becomes 3 and -2.7 becomes -2.
            var intValue = (int) value;
            // Delegates to the int overload so both paths store the value the same way; that
            // overload returns this same builder, so ignoring its result loses nothing.
            WithValue(intValue);
            return this;
        }

        public SliderViewModelBuilder WithValue(int value)
        {
            _value = value;
            return this;
        }

        /// <summary>
        /// If this is never called, null reaches the SliderViewModel constructor.
        /// </summary>
        public SliderViewModelBuilder WithCommandFactory (ICommandFactoryService commandFactoryService)
        {
            _commandFactoryService = commandFactoryService;
            return this;
        }

        public SliderViewModelBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public SliderViewModelBuilder WithDecreaseImageSource(string decreaseImageSource)
        {
            _decreaseImageSource = decreaseImageSource;
            return this;
        }

        public SliderViewModelBuilder WithIncreaseImageSource(string increaseImageSource)
        {
            _increaseImageSource = increaseImageSource;
            return this;
        }

        public SliderViewModelBuilder WithIncreaseExplanationText(string increaseExplanationText)
        {
            _increaseExplanationText = increaseExplanationText;
            return this;
        }

        public SliderViewModelBuilder WithDecreaseExplanationText(string decreaseExplanationText)
        {
            _decreaseExplanationText = decreaseExplanationText;
            return this;
        }

        public SliderViewModelBuilder WithMinValue(int minValue)
        {
            _minValue = minValue;
            return this;
        }

        public SliderViewModelBuilder WithMaxValue(int maxValue)
        {
            _maxValue = maxValue;
            return this;
        }

        public SliderViewModelBuilder WithOnValueChanged(Action<double> onVolumeValueChanged)
        {
            _onVolumeValueChanged = onVolumeValueChanged;
            return this;
        }

        public SliderViewModelBuilder WithStepSize(int stepSize)
        {
            _stepSize = stepSize;
            return this;
        }

        public SliderViewModelBuilder WithVisibility(bool isVisible)
        {
            _isVisible = isVisible;
            return this;
        }
    }
}
