/*
 * Holds a text pair for binding: ConstantText is set once by the constructor through its private
 * setter, while ChangeableText stays publicly settable, and both go through SetValue.
 */
using System;
using Telravio.Core.MVVM;

namespace GalneNix.ViewModels
{
    public class ConstantTextWithChangingTextViewModel : BaseViewModel
	{
		private string _constantText;
		private string _changableText;
		public string ConstantText 
		{
			get
			{
				return _constantText;
			}
			private set
			{
                SetValue(ref _constantText, value);
            }

		}

		public String ChangeableText 
		{
			get
			{
				return _changableText;
			}
			set
			{
                SetValue(ref _changableText, value);
            }

		}

			public ConstantTextWithChangingTextViewModel (string constantText, string changeableText)
		{
            
			ConstantText = constantText;
			ChangeableText = changeableText;
		}

	}
}
