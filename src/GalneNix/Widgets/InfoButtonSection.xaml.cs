/*
 * Rows are built in code, not in XAML. Setting Items, or any change reported by a collection that
 * raises CollectionChanged, clears ButtonsLayout and creates one InfoButton per non-null view
 * model, each with eight bindings to it. Title visibility is worked out again whenever Title or
 * IsTitleVisible changes, and once in the constructor, after InitializeComponent has created
 * TitleLabel. The handler is taken off the old collection before the new one gets it, so a section
 * follows only the collection it holds now.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using GalneNix.Enums;
using GalneNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Widgets
{
	/// <summary>
	/// A titled block of info buttons, one InfoButton per entry of Items, each bound to its
	/// InfoButtonViewModel (title, icon, tint, command, enabled state, switch, right text). The
	/// title row is hidden when Title is empty or IsTitleVisible is false. A collection that
	/// reports changes is followed; replacing Items rebuilds the rows.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InfoButtonSection : ContentView
	{
		/// <summary>
		/// Null is the default and gives an empty section; any IEnumerable works, but only a
		/// collection that raises CollectionChanged is followed after it is assigned.
		/// </summary>
		public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
			propertyName: nameof(Items),
			returnType: typeof(IEnumerable<InfoButtonViewModel>),
			declaringType: typeof(InfoButtonSection),
			defaultValue: null,
			propertyChanged: OnItemsChanged);

		public static readonly BindableProperty TitleProperty = BindableProperty.Create(
			propertyName: nameof(Title),
			returnType: typeof(string),
			declaringType: typeof(InfoButtonSection),
			defaultValue: null,
			propertyChanged: (bindable, oldValue, newValue) => ((InfoButtonSection)bindable).UpdateTitleVisibility());

		/// <summary>
		/// Defaults to true, so the title row appears as soon as a non-empty Title is set.
		/// </summary>
		public static readonly BindableProperty IsTitleVisibleProperty = BindableProperty.Create(
			propertyName: nameof(IsTitleVisible),
			returnType: typeof(bool),
			declaringType: typeof(InfoButtonSection),
			defaultValue: true,
			propertyChanged: (bindable, oldValue, newValue) => ((InfoButtonSection)bindable).UpdateTitleVisibility());

		public IEnumerable<InfoButtonViewModel> Items
		{
			get { return (IEnumerable<InfoButtonViewModel>)GetValue(ItemsProperty); }
			set { SetValue(ItemsProperty, value); }
		}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public bool IsTitleVisible
		{
			get { return (bool)GetValue(IsTitleVisibleProperty); }
			set { SetValue(IsTitleVisibleProperty, value); }
		}

		public InfoButtonSection()
		{
			InitializeComponent();
			// Title starts as null, so this hides TitleLabel at first; change handlers do not run
			// for default values, so nothing else would set the label's visibility.
			UpdateTitleVisibility();
		}

		private static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var section = (InfoButtonSection)bindable;

			// Without this removal the old collection would keep rebuilding this section after it
			// has been replaced, and would keep a reference to it.
			if (oldValue is INotifyCollectionChanged oldCollection)
			{
				oldCollection.CollectionChanged -= section.OnItemsCollectionChanged;
			}
			if (newValue is INotifyCollectionChanged newCollection)
			{
				newCollection.CollectionChanged += section.OnItemsCollectionChanged;
			}

			section.CreateButtons();
		}

		private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Any change (add, remove, replace or reset) rebuilds every row, so buttons for items
			// that did not change are also discarded and created again.
			CreateButtons();
		}

		private void UpdateTitleVisibility()
		{
			TitleLabel.IsVisible = IsTitleVisible && !string.IsNullOrEmpty(Title);
		}

		private void CreateButtons()
		{
			ButtonsLayout.Children.Clear();
			if (Items == null)
			{
				return;
			}

			foreach (var infoButtonViewModel in Items)
			{
				// Null entries are skipped, so there can be fewer rows than entries in Items.
				if (infoButtonViewModel != null)
				{
					ButtonsLayout.Children.Add(CreateButton(infoButtonViewModel));
				}
			}
		}

		/// <summary>
		/// The binding context is set before the type, because a switch row reads its first state
		/// from the view model when the type is applied.
		/// </summary>
		private static InfoButton CreateButton(InfoButtonViewModel infoButtonViewModel)
		{
			// Each row has a fixed height of 40 and right padding of 10.
			var infoButton = new InfoButton
			{
				BindingContext = infoButtonViewModel,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 40,
				Padding = new Thickness(0, 4, 10, 4)
			};
			infoButton.SetBinding(BaseInfoButton.TextProperty, nameof(InfoButtonViewModel.Title));
			infoButton.SetBinding(BaseInfoButton.IconProperty, nameof(InfoButtonViewModel.ImageSource));
			infoButton.SetBinding(BaseInfoButton.IconTintProperty, nameof(InfoButtonViewModel.IconTint));
			infoButton.SetBinding(BaseInfoButton.CommandProperty, nameof(InfoButtonViewModel.Command));
			infoButton.SetBinding(BaseInfoButton.CommandParameterProperty, nameof(InfoButtonViewModel.CommandParameter));
			infoButton.SetBinding(InfoButton.IsEnabledProperty, nameof(InfoButtonViewModel.IsEnabled));
			infoButton.SetBinding(InfoButton.IsSwitchOnProperty, nameof(InfoButtonViewModel.IsSwitchOn));
			infoButton.SetBinding(InfoButton.RightInfoTextProperty, nameof(InfoButtonViewModel.RightLabelText));

			var infoButtonType = infoButtonViewModel.InfoButtonType;
			// None and Simple leave InfoButtonType at whatever InfoButton itself sets; any other
			// type is assigned here, after all the bindings.
			if (infoButtonType != InfoButtonType.None && infoButtonType != InfoButtonType.Simple)
			{
				infoButton.InfoButtonType = infoButtonType;
			}
			return infoButton;
		}
	}
}
