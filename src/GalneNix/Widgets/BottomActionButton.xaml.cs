/*
 * A content view that exposes Text, Command and TextColor as bindable properties. Each CLR
 * property only wraps GetValue and SetValue on its BindableProperty, so bindings and direct sets
 * share one stored value.
 */
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Widgets
{
	public partial class BottomActionButton : ContentView
	{
		/// <summary>
		/// Text and Command start null and TextColor starts as default(Color), so nothing is shown
		/// or executed until a consumer sets or binds them.
		/// </summary>
		public static readonly BindableProperty TextProperty = BindableProperty.Create (
			propertyName: "Text", 
			returnType: typeof(string), 
			declaringType:typeof(BottomActionButton),
			defaultValue: null); 

		public static readonly BindableProperty CommandProperty = BindableProperty.Create (
			propertyName: "Command", 
			returnType: typeof(ICommand), 
			declaringType:typeof(BottomActionButton), 
			defaultValue:null);

		public static readonly BindableProperty TextColorProperty = BindableProperty.Create (
			propertyName: "TextColor", 
			returnType: typeof(Color), 
			declaringType:typeof(BottomActionButton),
			defaultValue: default(Color));

		public BottomActionButton ()
		{
			InitializeComponent ();
		}

		public string Text 
		{
			get{ return (string)GetValue(TextProperty);}
			set { SetValue(TextProperty, value); }
		}

		public ICommand Command 
		{
			get{ return (ICommand)GetValue(CommandProperty);}
			set { SetValue(CommandProperty, value); }
		}

		public Color TextColor 
		{
			get{ return (Color)GetValue(TextColorProperty);}
			set { SetValue(TextColorProperty, value); }
		}


	}


}
