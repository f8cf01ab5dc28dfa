/*
 * Shows a vertical list of tappable rows, one AssignmentView per assignment. The constructor binds
 * Assignments and ItemTapped to same-named properties of the BindingContext, and each new
 * Assignments value triggers HandleAssignmentsChanged, which rebuilds every row through InitUI.
 * Each row's tap recognizer reads ItemTapped at tap time and passes along that row's Assignment.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using GalneNix.Models;

namespace GalneNix.Widgets
{
	public class AssignmentModuleDynView : ContentView
	{
		private StackLayout mainLayout { get; set; }

		public AssignmentModuleDynView()
		{
			mainLayout = new StackLayout() { Orientation = StackOrientation.Vertical,
				Spacing = 1.0
			};

			// mainLayout is created before these bindings because InitUI skips rebuilding while it
			// is null.
			this.SetBinding(AssignmentModuleDynView.AssignmentsProperty, "Assignments");
			this.SetBinding(AssignmentModuleDynView.ItemTappedProperty, "ItemTapped");
			this.Content = mainLayout;
		}

		public static BindableProperty ItemTappedProperty = BindableProperty.Create<AssignmentModuleDynView, EventHandler<ItemTappedArgs>>(
			p => p.ItemTapped, null, defaultBindingMode: BindingMode.OneWay);

		public EventHandler<ItemTappedArgs> ItemTapped
		{
			get { return (EventHandler<ItemTappedArgs>)GetValue(ItemTappedProperty); }
			set { SetValue(ItemTappedProperty, value); }
		}

		public static BindableProperty AssignmentsProperty = BindableProperty.Create<AssignmentModuleDynView, List<Assignment>>(
			  p => p.Assignments,
			  default(List<Assignment>),
			  defaultBindingMode: BindingMode.OneWay,
			  propertyChanged: HandleAssignmentsChanged);

		public List<Assignment> Assignments
		{
			get { return (List<Assignment>)GetValue(AssignmentsProperty); }
			set { SetValue(AssignmentsProperty, value); }
		}

		private static void HandleAssignmentsChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var assignmentsModuleDynView = (AssignmentModuleDynView)bindable;
			var assignments = (List<Assignment>)newValue;

			assignmentsModuleDynView.InitUI(assignments);
		}

		public void InitUI(List<Assignment> assignments)
		{

			if (mainLayout != null)
			{

				// Clearing first makes each call replace the rows rather than append to them, and
				// a null list leaves the view empty.
				mainLayout.Children.Clear();
				if (assignments != null)
				{
					foreach (var assignment in assignments)
					{
						TapGestureRecognizer assignmentSelectedCommand = new TapGestureRecognizer(
							view =>
								{
									// The handler is checked when a row is tapped, not when it is
									// built, so a handler bound after the rows exist still fires.
									if (ItemTapped != null)
									{
										var tappedView = view as AssignmentView;
										this.ItemTapped(view, new ItemTappedArgs() { Item = tappedView?.Assignment });
									}
								});

						// With rows of 50 and layout spacing of 1, four assignments take 4*50 +
						// 3*1 = 203 units.
						var assignmentView = new AssignmentView(assignment)
						{
							HeightRequest = 50.0,
						};
						assignmentView.GestureRecognizers.Add(assignmentSelectedCommand);

						mainLayout.Children.Add(assignmentView);
					}
				}
			}

		}
	}
}
