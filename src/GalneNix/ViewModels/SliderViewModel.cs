/*
 * Holds bindable slider state whose value is always reported rounded to the nearest multiple of
 * StepSize. The decrease and increase commands are created only when a command factory is
 * supplied; each moves the value by one step and clamps it to MinimumValue or MaximumValue. The
 * OnValueChanged callback fires only when the rounded value changes and DoNotCallOnValueChanged is
 * false.
 */
using System;
using System.Windows.Input;

using Telravio.Core.MVVM.Services;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;


namespace GalneNix.ViewModels
{
	public class SliderViewModel : BaseViewModel
	{
		/// <summary>
		/// Defaults are a step of 10 over a 0 to 100 range, used wherever a caller sets nothing
		/// else.
		/// </summary>
		static readonly double DefaultStepSize = 10d;
		static readonly double DefaultMinimum = 0d;
		static readonly double DefaultMaximum = 100d;

		readonly ICommandFactoryService _commandFactoryService;

		/// <summary>
		/// Called with the raw stored value, not the rounded value that the getter returns.
		/// </summary>
		public Action<double> OnValueChanged{ get; set; }

		double _value;
		public double Value
		{
			get
			{
				// Rounds on every read while keeping the raw _value as set. With StepSize 10, a
				// stored 23 reads as 20, and 25 also reads as 20 because Math.Round rounds halves
				// to even by default.
				return GetStepSizedNormalizedValue (_value);
			}
			set
			{
				// Compares the rounded old and new values so that moves within one step skip the
				// callback. With step 10, going from 21 to 24 rounds to 20 both times and does not
				// call it.
				bool shouldCallOnValueChanged = !Equals (GetStepSizedNormalizedValue (_value), GetStepSizedNormalizedValue (value));

				SetValue (ref _value, value);

				// DoNotCallOnValueChanged lets code set Value without triggering the callback.
				if (OnValueChanged == null || !shouldCallOnValueChanged || DoNotCallOnValueChanged) return;
				OnValueChanged (_value);
			}
		}

		ICommand _decreaseCommand;
		public ICommand DecreaseCommand
		{
			get { return _decreaseCommand; }
			set { SetValue (ref _decreaseCommand, value); }
		}

		ICommand _increaseCommand;
		public ICommand IncreaseCommand
		{
			get { return _increaseCommand; }
			set { SetValue (ref _increaseCommand, value); }
		}

		double _stepSize = DefaultStepSize;
		public double StepSize
		{
			get
			{
				return _stepSize;
			}
			set
			{
				SetValue (ref _stepSize, value);
			}
		}

		string _decreaseImageSource;
		public string DecreaseImageSource
		{
			get
			{
				return _decreaseImageSource;
			}
			set
			{
				SetValue (ref _decreaseImageSource, value);
			}
		}

		string _increaseImageSource;
		public string IncreaseImageSource
		{
			get
			{
				return _increaseImageSource;
			}
			set
			{
				SetValue (ref _increaseImageSource, value);
			}
		}

		string _title;
		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				SetValue (ref _title, value);
			}
		}

		string _decreaseExplanationText;
		public string DecreaseExplanationText
		{
			get
			{
				return _decreaseExplanationText;
			}
			set
			{
				SetValue (ref _decreaseExplanationText, value);
			}
		}

		string _increaseExplanationText;
		public string IncreaseExplanationText
		{
			get
			{
				return _increaseExplanationText;
			}
			set
			{
				SetValue (ref _increaseExplanationText, value);
			}
		}

		double _minimumValue = DefaultMinimum;
		public double MinimumValue
		{
			get
			{
				return _minimumValue;
			}
			set
			{
				SetValue (ref _minimumValue, value);
			}
		}

		double _maximumValue = DefaultMaximum;
		public double MaximumValue
		{
			get
			{
				return _maximumValue;
			}
			set
			{
				SetValue (ref _maximumValue, value);
			}
		}

		public bool DoNotCallOnValueChanged { get; set; }

		public SliderViewModel (
			ICommandFactoryService commandFactoryService)
		{
			_commandFactoryService = commandFactoryService;
			InitDecreaseCommand ();
			InitIncreaseCommand ();
		}

		void InitDecreaseCommand ()
		{
			if (_commandFactoryService == null) return;

			DecreaseCommand = _commandFactoryService.Create (OnDecrease);
		}

		public void OnDecrease ()
		{
			// Starts from the rounded Value. With step 10, a raw 23 reads as 20, so one decrease
			// gives 10, and the result never goes below MinimumValue.
			var newValue = Value - StepSize;

			if (newValue < MinimumValue) newValue = MinimumValue;

			Value = newValue;
		}

		public void OnIncrease ()
		{
			// Mirrors OnDecrease: the result is capped at MaximumValue, so with a maximum of 15
			// and step 10, 10 becomes 15 rather than 20.
			var newValue = Value + StepSize;

			if (newValue > MaximumValue) newValue = MaximumValue;

			Value = newValue;
		}


		void InitIncreaseCommand ()
		{
			if (_commandFactoryService == null) return;

			IncreaseCommand = _commandFactoryService.Create (OnIncrease);
		}

		#region View Switches

		bool _isVisible;
		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				SetValue (ref _isVisible, value);
			}
		}

		Color _titleFontColor;
		public Color TitleFontColor
		{
			get
			{
				return _titleFontColor;
			}
			set
			{
				SetValue (ref _titleFontColor, value);
			}
		}

		Color _handleColor;
		public Color HandleColor
		{
			get
			{
				return _handleColor;
			}
			set
			{
				SetValue (ref _handleColor, value);
			}
		}

		#endregion

		#region Utils

		double GetStepSizedNormalizedValue (double value)
		{
			// Converts to step units, rounds to a whole number of steps, and scales back.
			var factor = value / StepSize;

			return StepSize * Math.Round (factor);
		}

		#endregion
	}
}
