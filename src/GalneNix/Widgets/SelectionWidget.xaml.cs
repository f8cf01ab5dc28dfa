/*
 * Lays out one button per choice in a StackLayout and keeps their selection state in step with the
 * SelectedIndex property and three command callbacks. Setting ChoiceTexts builds ChoiceItems and
 * assigns Choices, and a Choices change clears and rebuilds every child button. In
 * single-selection mode a tap sets SelectedIndex, whose change callback runs Select. Select then
 * marks that button exclusively and runs SelectedCommand and SelectionStatusCommand. In
 * multi-selection mode a tap toggles the rounded button and reports through the commands directly,
 * leaving SelectedIndex alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telravio.Core.Logging;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	/// <summary>
	/// Cloud Pro UX Widgets
	/// </summary>
	public class SelectionWidget : StackLayout
	{
		/// <summary>
		/// Gets or sets the width of the item. 0 sets whole width
		/// </summary>
		/// <value>The width of the item.</value>
		public int ItemWidth { get { return (int)(GetValue (ItemWidthProperty)); } set { SetValue (ItemWidthProperty, value); } } public static BindableProperty ItemWidthProperty = BindableProperty.Create ("ItemWidth", typeof(int), typeof(SelectionWidget), 0, BindingMode.TwoWay);
		/// <summary>
		/// Gets or sets the height of the item.
		/// </summary>
		/// <value>The height of the item.</value>
		public int ItemHeight { get { return (int)(GetValue (ItemHeightProperty)); } set { SetValue (ItemHeightProperty, value); } } public static BindableProperty ItemHeightProperty = BindableProperty.Create ("ItemHeight", typeof(int), typeof(SelectionWidget), 0, BindingMode.TwoWay);

		/// <summary>
		/// Gets or sets the selected command.
		/// </summary>
		/// <value>The selected command.</value>
		public ICommand SelectedCommand { get { return (ICommand)GetValue (SelectedCommandProperty); } set { SetValue (SelectedCommandProperty, value); } }
		/// <summary>
		/// Executed with an int: the child position when reached through Select, or the button's
		/// ChoiceId on a multi-selection tap.
		/// </summary>
		public static readonly BindableProperty SelectedCommandProperty = BindableProperty.Create ("SelectedCommand", typeof(ICommand), typeof(SelectionWidget), null, BindingMode.TwoWay);

		/// <summary>
		/// Gets or sets the unselected command.
		/// </summary>
		/// <value>The unselected command.</value>
		public ICommand UnselectedCommand { get { return (ICommand)GetValue (UnselectedCommandProperty); } set { SetValue (UnselectedCommandProperty, value); } }
		/// <summary>
		/// Executed only on a multi-selection tap that switches a rounded button off, with that
		/// button's ChoiceId.
		/// </summary>
		public static readonly BindableProperty UnselectedCommandProperty = BindableProperty.Create ("UnselectedCommand", typeof(ICommand), typeof(SelectionWidget), null, BindingMode.TwoWay);

		/// <summary>
		/// Gets or sets the selection status command which notifies when atleast one choice becomes selected.
		/// </summary>
		/// <value>The selection status command.</value>
		public ICommand SelectionStatusCommand { get { return (ICommand)GetValue (SelectionStatusCommandProperty); } set { SetValue (SelectionStatusCommandProperty, value); } }
		/// <summary>
		/// Select always passes true; a multi-selection tap passes whether any rounded button is
		/// still selected afterwards.
		/// </summary>
		public static readonly BindableProperty SelectionStatusCommandProperty = BindableProperty.Create ("SelectionStatusCommand", typeof(ICommand), typeof(SelectionWidget), null, BindingMode.TwoWay);

		#region Choice texts bindable property
		public IList<string> ChoiceTexts { 
			get { return (IList<string>)GetValue (ChoiceTextsProperty); } 
			set { SetValue (ChoiceTextsProperty, value); }
		} 

		/// <summary>
		/// A null value is ignored by the change handler, so clearing ChoiceTexts leaves the
		/// current buttons in place.
		/// </summary>
		public static readonly BindableProperty ChoiceTextsProperty =
			BindableProperty.Create("ChoiceTexts", typeof(IList<string>), typeof(SelectionWidget), null, BindingMode.TwoWay,
				null, HandleBindingPropertyChangedDelegate);

		static void HandleBindingPropertyChangedDelegate (BindableObject bindable, object oldValue, object newValue)
		{
			var selectionWidget = bindable as SelectionWidget;
			var choices = newValue as IList<string>;
			if (selectionWidget != null && newValue != null)
			{
				selectionWidget.SetTextChoices (choices);
			}
		}

		#endregion

		/// <summary>
		/// There is no change callback; every tap and every Select call reads the current value.
		/// </summary>
		public bool AllowMultipleSelection { get { return (bool)GetValue (AllowMultipleSelectionProperty); } set { SetValue (AllowMultipleSelectionProperty, value); } }
		public static readonly BindableProperty AllowMultipleSelectionProperty = 
			BindableProperty.Create("AllowMultipleSelection", typeof(bool), typeof(SelectionWidget), false, BindingMode.TwoWay);

		#region SelectedIndex bindable property
		/// <summary>
		/// Defaults to -1 (nothing selected) and is only written in single-selection mode or by a
		/// Choices rebuild.
		/// </summary>
		public int SelectedIndex { get { return (int)GetValue (SelectedIndexProperty); } set { SetValue (SelectedIndexProperty, value); } } public static BindableProperty SelectedIndexProperty =
			BindableProperty.Create("SelectedIndex", typeof(int), typeof(SelectionWidget), -1, BindingMode.TwoWay,
													 null, HandleSelectedIndexChangedDelegate);

		/// <summary>
		/// Runs only when the stored value actually changes, because setting a bindable property to
		/// its current value raises no change callback; that is what stops Select from re-entering
		/// itself indefinitely.
		/// </summary>
		static void HandleSelectedIndexChangedDelegate (BindableObject bindable, object oldValue, object newValue)
		{
			var selectionWidget = bindable as SelectionWidget;
			var index = (int)newValue;
			if (selectionWidget != null)
				selectionWidget.Select (index);
		}
		#endregion

		#region Choices bindable property

		public static readonly BindableProperty ChoicesProperty =
			BindableProperty.Create("Choices", typeof(IEnumerable<ChoiceItem>), typeof(SelectionWidget), null, BindingMode.TwoWay,
													  null, OnChoicesChanged);

		/// <summary>
		/// Setting SelectedIndex to -1 runs Select(-1), which returns at its range check, so the
		/// rebuilt buttons start with none marked and no command runs.
		/// </summary>
		static void OnChoicesChanged (BindableObject bindable, object oldvalue, object newvalue)
		{
			var selectionWidget = bindable as SelectionWidget;
			if (selectionWidget == null)
				return;
			selectionWidget.Children.Clear ();
			selectionWidget.SelectedIndex = -1;
			var choices = newvalue as IEnumerable<ChoiceItem>;
			if (choices == null)
				return;
			foreach (var choice in choices)
				selectionWidget.AddButton (choice);
			if (selectionWidget.SelectedIndex >= 0 && selectionWidget.SelectedIndex < choices.Count ())
				selectionWidget.Select (selectionWidget.SelectedIndex);
		}

		public IEnumerable<ChoiceItem> Choices { get { return (IEnumerable<ChoiceItem>)GetValue (ChoicesProperty); } set { SetValue (ChoicesProperty, value); } }
		#endregion

		/// <summary>
		/// Ids equal list positions, so SelectedIndex and ChoiceId agree for these items; for
		/// example ["Yes", "No"] yields ids 0 and 1.
		/// </summary>
		public void SetTextChoices(IList<string> choices)
		{
			var panels = new List<ChoiceItem> ();
			for (var c = 0; c < choices.Count; c++)
				panels.Add (new ChoiceItem (c) {
					Text = choices [c],
					Image = null,
				});
			Choices = panels;
		}

		/// <summary>
		/// Indexes outside the children are ignored silently, so Select(-1) or Select(5) with three
		/// buttons does nothing.
		/// </summary>
		public void Select(int index)
		{
			if (index < 0 || index >= Children.Count)
				return;
			if (Choices == null || !Choices.Any () || Children == null || !Children.Any ())
				return;

			if (Children.Count > index) {
				var selectedChildContent = GetItemAtIndexInChildren (index);
				// Null EventArgs marks this as a programmatic selection, so ButtonClicked takes
				// its exclusive-selection branch even when multiple selection is on, where nothing
				// gets marked.
				ButtonClicked (selectedChildContent, null);
				// Passes the position, not the ChoiceId; the two match only when ids equal
				// positions, as SetTextChoices creates them.
				NotifySelectionListener (index);
				NotifySelectionStatusListener (true);
			} else {
				var firstChild = GetItemAtIndexInChildren (0);
				ButtonClicked (firstChild, null);
				NotifySelectionListener (0);
				NotifySelectionStatusListener (true);
			}
		}

		View GetItemAtIndexInChildren(int index)
		{
			if (index >= Children.Count)
				Log.Error (String.Format ("Invalid index: {0}, cannot get item", index));
			return Children [index];
		}

		/// <summary>
		/// Marks a button without running any command and without changing SelectedIndex; it does
		/// nothing in multi-selection mode.
		/// </summary>
		public void SelectWithoutListenerInvokation(int index)
		{
			if (Choices != null && Choices.Count () > index)
			{
				var selectedChild = Children[index] as IChoiceButton;
				SelectWithoutListenerInvokation (selectedChild);
			}
		}

		/// <summary>
		/// Leaves exactly one IChoiceButton child selected: the sender is set and every other one
		/// is cleared.
		/// </summary>
		void SelectWithoutListenerInvokation(IChoiceButton sender)
		{
			if (sender == null || AllowMultipleSelection)
				return;
			sender.IsSelected = true;
			foreach (var child in Children)
			{
				var childButton = child as IChoiceButton;
				if (childButton != null && childButton != sender)
					childButton.IsSelected = false;
			}
		}

		void AddButton(ChoiceItem choice)
		{
			View button;
			// A choice without an image becomes a styled text button, and one with an image
			// becomes an image button that swaps between its two sources.
			if (choice.Image == null || choice.Image == string.Empty)
			{
				// Button style
				var roundedChoiceButton = new RoundedChoiceButton (choice.Id); 
				roundedChoiceButton.SetDynamicResource (Button.StyleProperty, "StyleChoiceButton");
				roundedChoiceButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
				roundedChoiceButton.HeightRequest = ItemHeight;
				roundedChoiceButton.Text = choice.Text;

				// Width 0 stretches the button across the layout with 16-unit side margins; any
				// other value becomes a fixed width request.
				if (ItemWidth == 0) 
				{
					roundedChoiceButton.HorizontalOptions = LayoutOptions.Fill;
					roundedChoiceButton.Margin = new Thickness (16,0,16,0);
				}
				else
					roundedChoiceButton.WidthRequest = ItemWidth;

				roundedChoiceButton.SetCornerRadius ();
				// The Clicked event supplies non-null EventArgs, so ButtonClicked treats it as a
				// real tap.
				roundedChoiceButton.Clicked += ButtonClicked;
				button = roundedChoiceButton;
			}
			else
			{
				var customeImageButton = new CustomImageButton
					{
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						HeightRequest = ItemHeight,
						Source = choice.Image,
						ChoiceId = choice.Id,
						UnselectedImage = choice.Image,
						SelectedImage = choice.ImageSelected
					};
				if (ItemWidth == 0)
				{
					customeImageButton.HorizontalOptions = LayoutOptions.Fill;
					customeImageButton.Margin = new Thickness (16,0,16,0);
				}
				else
					customeImageButton.WidthRequest = ItemWidth;

                // The image button reports taps through a command, so a new EventArgs is passed to
                // get the same tap handling as the text buttons.
                customeImageButton.Command = new Command (() => ButtonClicked (customeImageButton, new EventArgs ()));
				button = customeImageButton;
			}
			// Buttons are appended in enumeration order, so a child's index is its position in
			// Choices.
			Children.Add (button);
		}

		public ChoiceItem SelectedChoiceItem
		{
			get
			{
				// Cast throws if any child does not implement IChoiceButton.
				var buttons = Children.Cast<IChoiceButton>();
				var selectedChoiceButton = buttons.FirstOrDefault(choiceButton => choiceButton.IsSelected);
				// In multi-selection mode this returns the first selected button in layout order;
				// with duplicate ids the first matching ChoiceItem wins.
				return selectedChoiceButton == null ? null : Choices.FirstOrDefault (choice => Equals(choice.Id, selectedChoiceButton.ChoiceId));
			}
		}

		void ButtonClicked(object sender, EventArgs e)
		{
			// A disabled widget ignores both taps and Select calls.
			if (!IsEnabled)
				return;
			// In single-selection mode this is where the notifications originate: changing
			// SelectedIndex runs Select, which marks the button and runs the commands. Tapping the
			// already-selected button changes nothing, so no command runs.
			SetSelectedIndexForClickedButton (sender);

			var eventTriggered = e != null;
			if (AllowMultipleSelection && eventTriggered)
			{
				// Only rounded text buttons toggle here; an image button tapped in multi-selection
				// mode changes no state and only triggers the status report.
				var roundedChoiceButton = sender as RoundedChoiceButton;
				if (roundedChoiceButton != null)
				{
					roundedChoiceButton.IsSelected = !roundedChoiceButton.IsSelected;
					if (roundedChoiceButton.IsSelected)
						NotifySelectionListener(roundedChoiceButton.ChoiceId);
					else
						NotifyUnselectionListener(roundedChoiceButton.ChoiceId);
				}
				var anySelected = false;
				foreach (var child in Children)
				{
					var childButton = child as RoundedChoiceButton;
					if (childButton != null)
						anySelected = anySelected || childButton.IsSelected;
				}
				NotifySelectionStatusListener(anySelected);
			}
			else
			{
				// Matching is by ChoiceId, so with duplicate ids the first such child is the one
				// that gets marked.
				var selectedButtons = Children.FirstOrDefault (button => {
					var choiceButton = button as IChoiceButton;
					var sendeChoiceButton = sender as IChoiceButton;
					if (choiceButton == null || sendeChoiceButton == null) 
					{
						Log.Error(String.Format("Buttons should be of type {0}", typeof(IChoiceButton)));
						return false;
					}
					return Equals (choiceButton.ChoiceId, sendeChoiceButton.ChoiceId);
				}) as IChoiceButton;
				SelectWithoutListenerInvokation (selectedButtons);
			}
		}

		void SetSelectedIndexForClickedButton(object sender)
		{
			var index = Children.IndexOf (sender as View);
			// A sender that is not a child, or any tap in multi-selection mode, leaves
			// SelectedIndex untouched.
			if (index < 0 || AllowMultipleSelection)
				return;
			SelectedIndex = index;
		}

		/// <summary>
		/// These three helpers skip silently when the corresponding command is unset.
		/// </summary>
		void NotifySelectionListener(int choiceId)
		{
			if (SelectedCommand != null)
				SelectedCommand.Execute (choiceId);
		}

		void NotifyUnselectionListener(int choiceId)
		{
			if (UnselectedCommand != null)
				UnselectedCommand.Execute (choiceId);
		}

		void NotifySelectionStatusListener(bool anySelected)
		{
			if (SelectionStatusCommand != null)
				SelectionStatusCommand.Execute (anySelected);
		}
	}
}
