/*
 * A choice button whose colours follow its selection: setting IsSelected repaints it, using the
 * app's primary colour when selected.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public class RoundedChoiceButton : Button, IChoiceButton
	{
		private bool _isSelected;

		private const int DefaultCornerRadius = 20;

		public RoundedChoiceButton(int id)
		{
			ChoiceId = id;
		}

		public int ChoiceId { get; set; }

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				Update();
			}
		}

		private void Update()
		{
			// Recolouring is skipped while no app instance exists.
			if (App.Instance == null)
				return;

			if (IsSelected)
			{
				BackgroundColor = (Color)App.Instance.Resources["PrimaryAppColor"];
				TextColor = Color.White;
			}
			else
			{
				BackgroundColor = Color.White;
				TextColor = Color.Black;
			}
		}

		public void SetCornerRadius()
		{
			// Unset size requests are -1, so the radius falls back to 20. A 100 × 40 request gives
			// 40 / 2 = 20.
			var minSize = (int)(System.Math.Min(WidthRequest, HeightRequest));
			var cornerRadius = minSize <= 0 ?  DefaultCornerRadius : minSize / 2;
			BorderRadius = cornerRadius;
		}
	}
}
