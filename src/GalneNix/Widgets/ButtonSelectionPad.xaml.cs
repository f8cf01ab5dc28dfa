using GalneNix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Widgets
{
    /// <summary>
    /// Lays out buttons in two columns and toggles the Selected flag of the matching item when a
    /// button is clicked.
    /// </summary>
    public class ButtonSelectionPad : ContentView
    {
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create
                (
                        propertyName: "Items",
                        returnType: typeof(IList<ButtonSelectionPadItem>),
                        declaringType: typeof(ButtonSelectionPad),
                        defaultValue: null,
                        propertyChanged: OnItemsChanged
                );

        public static readonly BindableProperty SelectedButtonColorProperty = BindableProperty.Create
            (
                propertyName: "SelectedButtonColor",
                returnType: typeof(Color),
                declaringType: typeof(ButtonSelectionPad),
                defaultValue: default(Color)
            );

        public static readonly BindableProperty UnselectedButtonColorProperty = BindableProperty.Create
            (
                propertyName: "UnselectedButtonColor",
                returnType: typeof(Color),
                declaringType: typeof(ButtonSelectionPad),
                defaultValue: default(Color)
            );

        public static readonly BindableProperty SelectedButtonTextColorProperty = BindableProperty.Create
            (
                propertyName: "SelectedButtonTextColor",
                returnType: typeof(Color),
                declaringType: typeof(ButtonSelectionPad),
                defaultValue: default(Color)
            );

        public static readonly BindableProperty UnselectedButtonTextColorProperty = BindableProperty.Create
            (
                propertyName: "UnselectedButtonTextColor",
                returnType: typeof(Color),
                declaringType: typeof(ButtonSelectionPad),
                defaultValue: default(Color)
            );

        /// <summary>
        /// First stack layout for the the rounded buttons to be added
        /// </summary>
        public StackLayout LeftButtonsStackLayout { get; set; }

        /// <summary>
        /// Second stack layout for the rounded buttons to be added
        /// </summary>
        public StackLayout RightButtonsStackLayout { get; set; }

        /// <summary>
        /// Set this collection in the view model of the parent component, to make the selection pad work
        /// </summary>
        public IList<ButtonSelectionPadItem> Items
        {
            get { return (IList<ButtonSelectionPadItem>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// Set this color in the view model of the parent component, to make the selection pad work
        /// </summary>
        public Color SelectedButtonColor
        {
            get { return (Color)GetValue(SelectedButtonColorProperty); }
            set { SetValue(SelectedButtonColorProperty, value); }
        }

        /// <summary>
        /// Set this color in the view model of the parent component, to make the selection pad work
        /// </summary>
        public Color UnselectedButtonColor
        {
            get { return (Color)GetValue(UnselectedButtonColorProperty); }
            set { SetValue(UnselectedButtonColorProperty, value); }
        }

        /// <summary>
        /// Set this color in the view model of the parent component, to make the selection pad work
        /// </summary>
        public Color SelectedButtonTextColor
        {
            get { return (Color)GetValue(SelectedButtonTextColorProperty); }
            set { SetValue(SelectedButtonTextColorProperty, value); }
        }

        /// <summary>
        /// Set this color in the view model of the parent component, to make the selection pad work
        /// </summary>
        public Color UnselectedButtonTextColor
        {
            get { return (Color)GetValue(UnselectedButtonTextColorProperty); }
            set { SetValue(UnselectedButtonTextColorProperty, value); }
        }

        public ButtonSelectionPad()
        {
            // Defines two stack layouts for the rounded buttons

            var grid = new Grid();

            LeftButtonsStackLayout = new StackLayout();
            RightButtonsStackLayout = new StackLayout();

            // Assemble 2 column grid
            var gridList = grid.Children;
            // AddHorizontal places each layout in the next column, so the left column is 0 and the
            // right column is 1.
            gridList.AddHorizontal(LeftButtonsStackLayout);
            gridList.AddHorizontal(RightButtonsStackLayout);
            Content = grid;
        }

        /// <summary>
        /// Buttons are only ever appended. Buttons from an earlier Items list stay in place.
        /// </summary>
        public static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as ButtonSelectionPad;

            // When the new value is not an IList<ButtonSelectionPadItem>, availableItems is null
            // even though newValue is not.
            var availableItems = newValue as IList<ButtonSelectionPadItem>;
            if (newValue == null)
            {
                return;
            }

            DistributeButtonsOverTwoStackLayouts(availableItems, control);
        }

        /// <summary>
        /// Items alternate between the columns, so indexes 0, 2, 4 go left and 1, 3, 5 go right.
        /// </summary>
        private static void DistributeButtonsOverTwoStackLayouts
            (
                IList<ButtonSelectionPadItem> newListOfElements,
                ButtonSelectionPad pad
            )
        {
            for (int i = 0; i < newListOfElements.Count; i++)
            {
                var button = CreateButton(newListOfElements.ElementAt(i));
                AddButtonTwoStackLayouts(pad, button, i);
            }
        }

        private static void AddButtonTwoStackLayouts(ButtonSelectionPad pad, Button button, int numberOfAddedItems)
        {
            // Every added button gets the click handler and the "AnswerButton" style, including
            // buttons passed in through the Buttons setter.
            button.Clicked += pad.OnButtonPressed;
            button.SetDynamicResource(VisualElement.StyleProperty, "AnswerButton");
            // Parity is taken from the running count, so appending continues the alternation
            // across both columns.
            if ((numberOfAddedItems % 2) == 0)
            {
                // Add button to first (left) stack layout
                pad.LeftButtonsStackLayout.Children.Add(button);
            }
            else
            {
                // Add button to second (right) stack layout
                pad.RightButtonsStackLayout.Children.Add(button);
            }
        }

        /// <summary>
        /// The getter returns all left-column buttons followed by all right-column buttons, not the
        /// original interleaved order. The setter appends instead of replacing.
        /// </summary>
        public IEnumerable<Button> Buttons
        {
            get
            {
                var combinedButtonsList = new List<Button>(GetRoundedButtonsFromStackLayout(LeftButtonsStackLayout));
                var rightStackLayoutButtons = GetRoundedButtonsFromStackLayout(RightButtonsStackLayout);
                combinedButtonsList.AddRange(rightStackLayoutButtons);
                return combinedButtonsList;
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                // Starting from the number of buttons already placed keeps the left/right
                // alternation consistent with the existing columns.
                int numberOfAddedItems = NumberOfAddedItemsYet();
                foreach (var button in value)
                {
                    AddButtonTwoStackLayouts(this, button, numberOfAddedItems++);
                }
            }
        }

        private int NumberOfAddedItemsYet()
        {
            int numberOfAddedLeftButtons = LeftButtonsStackLayout.Children.Count;
            int numberOfAddedRightButtons = RightButtonsStackLayout.Children.Count;
            int numberOfAddedItems = numberOfAddedLeftButtons + numberOfAddedRightButtons;
            return numberOfAddedItems;
        }

        private static IEnumerable<Button> GetRoundedButtonsFromStackLayout(StackLayout stackLayout)
        {
            // Cast throws if a column holds any child that is not a Button.
            return stackLayout.Children.Cast<Button>();
        }

        private static Button CreateButton(ButtonSelectionPadItem item)
        {
            return new Button { Command = item.Command, Text = item.Title };
        }

        /// <summary>
        /// Clicks are ignored when Items has not been set.
        /// </summary>
        public void OnButtonPressed(object sender, EventArgs eventArgs)
        {
            var button = sender as Button;
            if (button == null || Items == null) return;
            UpdateSelectedProperty(button);
        }

        /// <summary>
        /// Updates the Selected property (BindingProperty) for the given clicked button and the background and text color for the given clicked button
        /// </summary>
        /// <param name="clickedButton"></param>
        private void UpdateSelectedProperty(Button clickedButton)
        {
            //Find button & update its item
            var currentButton = Items.FirstOrDefault(item => Equals(item.Title, clickedButton.Text));
            // Items are matched by title, so when titles repeat the first item with that title is
            // always the one toggled. A button whose text matches no item is left as it is.
            int indexOfCurrentButton = Items.IndexOf(currentButton);
            if (indexOfCurrentButton < 0) return;

            //Select or deselect the button
            currentButton.Selected = !currentButton.Selected;

            //Update its item
            Items[indexOfCurrentButton] = currentButton;

            //update style of button
            bool selected = currentButton.Selected;
            // Only the clicked button is restyled, and the colors of the other buttons are left
            // unchanged.
            clickedButton.BackgroundColor = selected ? SelectedButtonColor : UnselectedButtonColor;
            clickedButton.TextColor = selected ? SelectedButtonTextColor : UnselectedButtonTextColor;
        }

    }
}
