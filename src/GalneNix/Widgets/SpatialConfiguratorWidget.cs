/*
 * Lets the user choose a SpatialConfigurationStatus by tapping regions of a picture. A 3×3 grid
 * holds one image spanning every cell, with five transparent buttons over the top, bottom, left,
 * right and centre cells, and each button sets State. Every change of State, whether from a tap or
 * a binding, ends in UpdateUI, which swaps the picture for the one matching the state. In Max app
 * mode several Front states share a picture; in other modes each listed state has its own.
 */
using System;

using Autofac;
using Xamarin.Forms;

using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;

using GalneNix.Enums;
using GalneNix.Resources;

namespace GalneNix.Widgets
{
	internal class SpatialConfiguratorWidget : Xamarin.Forms.StackLayout
	{
		/// <summary>
		/// State defaults to Auto and binds TwoWay by default, so a state chosen by a tap flows
		/// back to a bound source.
		/// </summary>
		public static readonly BindableProperty StateProperty = BindableProperty.Create ("State", typeof(SpatialConfigurationStatus), typeof(SpatialConfiguratorWidget), SpatialConfigurationStatus.Auto, propertyChanged: OnStatusChanged, defaultBindingMode: BindingMode.TwoWay);

		private Image _backimage;

		/// <summary>
		/// Sizes the grid columns in the constructor; OnSizeAllocated overwrites it after the grid
		/// is already built.
		/// </summary>
		public int _widgetWidth { get; set; }

		public int _widgetHeight { get; set; }


		public SpatialConfigurationStatus State
		{
			get { return (SpatialConfigurationStatus)GetValue(StateProperty); }
			// Setting through this property runs UpdateUI even when the value is unchanged. When
			// the value does change, OnStatusChanged also runs UpdateUI, so the picture is set
			// twice with the same result.
			set { SetValue (StateProperty, value);
				UpdateUI ();
			}
		}






		public SpatialConfiguratorWidget()
		{
			Orientation = StackOrientation.Vertical;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.FillAndExpand;
			BackgroundColor = Color.Transparent;


			_widgetWidth = 300;
			_widgetHeight = 300;






			var imageGrid = new Grid { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };

			// Rows and columns split 35/30/35 per cent. With 300 units this gives 105, 90 and 105,
			// so the centre cell is 90×90.
			imageGrid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (_widgetHeight * 0.35) });
			imageGrid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (_widgetHeight * 0.3) });
			imageGrid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (_widgetHeight * 0.35) });
			imageGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (_widgetWidth * 0.35) });
			imageGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (_widgetWidth * 0.3) });
			imageGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (_widgetWidth * 0.35) });




			// Starts on the off picture. The UpdateUI call at the end of the constructor replaces
			// it with the picture for the current State, which for the default is the auto
			// picture.
			_backimage = new Image {
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_off.jpg")

			};
				





			// Blank text and a transparent background let only the picture show, while each button
			// still takes taps over its cell.
			var Area_0 = new Xamarin.Forms.Button { Text = " ", BackgroundColor = Color.Transparent };
			var Area_1 = new Xamarin.Forms.Button { Text = " ", BackgroundColor = Color.Transparent };
			var Area_2 = new Xamarin.Forms.Button { Text = " ", BackgroundColor = Color.Transparent };

			var Area_4 = new Xamarin.Forms.Button { Text = " ", BackgroundColor = Color.Transparent };

			// The 16-unit margin on every side shrinks the centre tap area inside its 90×90 cell
			// to 58×58.
			var Automax = new Xamarin.Forms.Button { Text = " ", Margin = new Thickness (16.0,16.0,16.0,16.0), BackgroundColor = Color.Transparent };

			Area_0.Clicked += (sender, args) =>
			{
				State = SpatialConfigurationStatus.Left;
			};


			Area_1.Clicked += (sender, args) =>
			{
				State = SpatialConfigurationStatus.Right;
			};

			Area_2.Clicked += (sender, args) =>
			{
				State = SpatialConfigurationStatus.Back;
			};



			Area_4.Clicked += (sender, args) =>
			{
				State = SpatialConfigurationStatus.Front06;
			};

			Automax.Clicked += (sender, args) =>
			{
				State = SpatialConfigurationStatus.Auto;
			};

			// The image is added first so the later buttons lie above it and receive taps;
			// Children.Add takes the column, then the row.
			imageGrid.Children.Add (_backimage, 0, 0);

			// Top centre sets Front06, bottom centre Back, middle left Left, middle right Right
			// and the centre Auto; the four corner cells have no button.
			imageGrid.Children.Add (Area_4, 1, 0);
			imageGrid.Children.Add (Area_2, 1, 2);
			imageGrid.Children.Add (Area_0, 0, 1);
			imageGrid.Children.Add (Area_1, 2, 1);
			imageGrid.Children.Add (Automax, 1, 1);

			Grid.SetRowSpan (_backimage, 3);
			Grid.SetColumnSpan (_backimage, 3);

			Children.Add (imageGrid);




			UpdateUI ();



		}

		private void UpdateUI() 
		{

			// The manager is resolved from the container on every call, including the one in the
			// constructor, so the container must be built before the widget is created.
			if (AppContainer.Container.Resolve<IFoundationConfigurationManager> ().AppMode == EnumAppMode.Max) 
			{
				// A State with no case here leaves the current picture unchanged.
				switch (State)
				{

				case SpatialConfigurationStatus.Auto:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_auto.jpg");

					break;




				case SpatialConfigurationStatus.Back:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_back.jpg");

					break;

				case SpatialConfigurationStatus.Left:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_left.jpg");

					break;

				case SpatialConfigurationStatus.Right:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_right.jpg");

					break;
				case SpatialConfigurationStatus.Front01:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front01.jpg");

					break;
				// Empty case labels fall through: in Max mode Front02 to Front04 share the front04
				// picture, Front05 and Front06 share front06, Front07 to Front09 share front09,
				// and Front10 and Front11 share front11.
				case SpatialConfigurationStatus.Front02:

				case SpatialConfigurationStatus.Front03:

				case SpatialConfigurationStatus.Front04:
					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front04.jpg");

					break;
				
				case SpatialConfigurationStatus.Front05:

				case SpatialConfigurationStatus.Front06:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front06.jpg");

					break;

				case SpatialConfigurationStatus.Front07:

				case SpatialConfigurationStatus.Front08:

				case SpatialConfigurationStatus.Front09:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front09.jpg");

					break;

				case SpatialConfigurationStatus.Front10:

				case SpatialConfigurationStatus.Front11:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front11.jpg");

					break;


				case SpatialConfigurationStatus.Off:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_off.jpg");

					break;


				};

			}
			else 
			{


				// Outside Max mode each listed state has its own picture; Front02, Front05 and
				// Front07 load .png files and the rest load .jpg files.
				switch (State)
				{

				case SpatialConfigurationStatus.Auto:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_auto.jpg");

					break;




				case SpatialConfigurationStatus.Back:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_back.jpg");

					break;

				case SpatialConfigurationStatus.Left:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_left.jpg");

					break;

				case SpatialConfigurationStatus.Right:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_right.jpg");

					break;
				case SpatialConfigurationStatus.Front01:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front01.jpg");

					break;
				case SpatialConfigurationStatus.Front02:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front02.png");

					break;
				case SpatialConfigurationStatus.Front03:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front03.jpg");

					break;
				case SpatialConfigurationStatus.Front04:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front04.jpg");

					break;

				case SpatialConfigurationStatus.Front05:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front05.png");

					break;
				case SpatialConfigurationStatus.Front06:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front06.jpg");

					break;

				case SpatialConfigurationStatus.Front07:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front07.png");

					break;
				case SpatialConfigurationStatus.Front08:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front08.jpg");

					break;
				case SpatialConfigurationStatus.Front09:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front09.jpg");

					break;

				case SpatialConfigurationStatus.Front10:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front10.jpg");

					break;
				case SpatialConfigurationStatus.Front11:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_front11.jpg");

					break;
				case SpatialConfigurationStatus.Off:

					_backimage.Source = ImageSource.FromFile ("IntelliLook_intelli_look_main_off.jpg");

					break;


				};

			}





		}

		/// <summary>
		/// Sets State to Left through the property, so the picture updates just as for a tap on the
		/// left button.
		/// </summary>
		public void OnButtonClicked(object sender, EventArgs args)
		{

			State = SpatialConfigurationStatus.Left;






		}

		/// <summary>
		/// Records the allocated size truncated to int, so 299.7 becomes 299. The grid's row and
		/// column sizes set in the constructor are not recalculated here.
		/// </summary>
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			_widgetWidth = (int)width;
			_widgetHeight = (int)height;


		}
		private static void OnStatusChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// This runs for every change of the stored value, including changes from bindings that
			// bypass the State setter. Any bindable that is not this widget is ignored.
			var control = bindable as SpatialConfiguratorWidget;
			if (control == null)
			{
				return;
			}

			control.UpdateUI ();
		}


	}
}
