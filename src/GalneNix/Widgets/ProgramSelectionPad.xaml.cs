/*
 * Offers six program slots, each a caption string paired with an ICommand, all stored as bindable
 * properties so a parent page or view model can fill or bind them. The constructor loads the
 * matching XAML layout. Nothing in this class reads the captions or runs the commands, so whether
 * a slot shows or acts depends on that layout and on what is bound.
 */
using System.CodeDom.Compiler;
using System.Windows.Input;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public partial class ProgramSelectionPad : ContentView
    {

        /// <summary>
        /// nameof keeps the registered name equal to the wrapper's name, so renaming a wrapper also
        /// renames the property seen by bindings and change events.
        /// </summary>
        public static readonly BindableProperty FirstProgramTextProperty = BindableProperty.Create(nameof(FirstProgramText), typeof(string), typeof(ProgramSelectionPad));

        public string FirstProgramText
        {
            get { return (string)GetValue(FirstProgramTextProperty); }
            set { SetValue(FirstProgramTextProperty, value); }
        }

        /// <summary>
        /// No default value or binding mode is passed, so each command starts as null and bindings
        /// run one way, from source to this widget.
        /// </summary>
        public static readonly BindableProperty FirstProgramCommandProperty = BindableProperty.Create(nameof(FirstProgramCommand), typeof(ICommand), typeof(ProgramSelectionPad));

        public ICommand FirstProgramCommand
        {
            get { return (ICommand)GetValue(FirstProgramCommandProperty); }
            set { SetValue(FirstProgramCommandProperty, value); }
        }

        /// <summary>
        /// Slots two to six repeat the first slot's pattern exactly; a seventh slot would need
        /// another text field, another command field and two wrappers with matching names.
        /// </summary>
        public static readonly BindableProperty SecondProgramTextProperty = BindableProperty.Create(nameof(SecondProgramText), typeof(string), typeof(ProgramSelectionPad));

        public string SecondProgramText
        {
            get { return (string)GetValue(SecondProgramTextProperty); }
            set { SetValue(SecondProgramTextProperty, value); }
        }

        public static readonly BindableProperty SecondProgramCommandProperty = BindableProperty.Create(nameof(SecondProgramCommand), typeof(ICommand), typeof(ProgramSelectionPad));

        public ICommand SecondProgramCommand
        {
            get { return (ICommand)GetValue(SecondProgramCommandProperty); }
            set { SetValue(SecondProgramCommandProperty, value); }
        }

        public static readonly BindableProperty ThirdProgramTextProperty = BindableProperty.Create(nameof(ThirdProgramText), typeof(string), typeof(ProgramSelectionPad));

        public string ThirdProgramText
        {
            get { return (string)GetValue(ThirdProgramTextProperty); }
            set { SetValue(ThirdProgramTextProperty, value); }
        }

        public static readonly BindableProperty ThirdProgramCommandProperty = BindableProperty.Create(nameof(ThirdProgramCommand), typeof(ICommand), typeof(ProgramSelectionPad));

        public ICommand ThirdProgramCommand
        {
            get { return (ICommand)GetValue(ThirdProgramCommandProperty); }
            set { SetValue(ThirdProgramCommandProperty, value); }
        }

        /// <summary>
        /// The Forth spelling is part of the registered names, so bindings and XAML must use
        /// ForthProgramText and ForthProgramCommand exactly as written.
        /// </summary>
        public static readonly BindableProperty ForthProgramTextProperty = BindableProperty.Create(nameof(ForthProgramText), typeof(string), typeof(ProgramSelectionPad));

        public string ForthProgramText
        {
            get { return (string)GetValue(ForthProgramTextProperty); }
            set { SetValue(ForthProgramTextProperty, value); }
        }

        public static readonly BindableProperty ForthProgramCommandProperty = BindableProperty.Create(nameof(ForthProgramCommand), typeof(ICommand), typeof(ProgramSelectionPad));

        public ICommand ForthProgramCommand
        {
            get { return (ICommand)GetValue(ForthProgramCommandProperty); }
            set { SetValue(ForthProgramCommandProperty, value); }
        }

        /// <summary>
        /// Getters cast the stored object back to its declared type and pass it through unchanged,
        /// so an empty caption stays empty rather than falling back to any placeholder.
        /// </summary>
        public static readonly BindableProperty FifthProgramTextProperty = BindableProperty.Create(nameof(FifthProgramText), typeof(string), typeof(ProgramSelectionPad));

        public string FifthProgramText
        {
            get { return (string)GetValue(FifthProgramTextProperty); }
            set { SetValue(FifthProgramTextProperty, value); }
        }

        public static readonly BindableProperty FifthProgramCommandProperty = BindableProperty.Create(nameof(FifthProgramCommand), typeof(ICommand), typeof(ProgramSelectionPad));

        public ICommand FifthProgramCommand
        {
            get { return (ICommand)GetValue(FifthProgramCommandProperty); }
            set { SetValue(FifthProgramCommandProperty, value); }
        }

        public static readonly BindableProperty SixthProgramTextProperty = BindableProperty.Create(nameof(SixthProgramText), typeof(string), typeof(ProgramSelectionPad));

        public string SixthProgramText
        {
            get { return (string)GetValue(SixthProgramTextProperty); }
            set { SetValue(SixthProgramTextProperty, value); }
        }

        public static readonly BindableProperty SixthProgramCommandProperty = BindableProperty.Create(nameof(SixthProgramCommand), typeof(ICommand), typeof(ProgramSelectionPad));

        /// <summary>
        /// Setting a command replaces the previous one without checking it, and SetValue raises
        /// change events only when the new value differs from the old one.
        /// </summary>
        public ICommand SixthProgramCommand
        {
            get { return (ICommand)GetValue(SixthProgramCommandProperty); }
            set { SetValue(SixthProgramCommandProperty, value); }
        }

        public ProgramSelectionPad()
        {
            InitializeComponent();
        }
    }
}
