/*
 * A 25 by 25 tappable grid shows one of two images for a nullable checked state. Each tap flips
 * the value, treating null as false. The bindable property's change callback swaps the image, and
 * the CLR setter also raises CheckedChanged.
 */
using System;
using WelteRix.utilities;
using WelteRix.xamarinFormsCustomComponents;
using Xamarin.Forms;

namespace WelteRix
{
	public class CustomCheckbox : Grid
	{
		public static BindableProperty CheckedProperty = BindableProperty.Create("Checked", typeof(bool?), typeof(CustomCheckbox), default(bool?), propertyChanged: CheckedValueChanged);

		/// <summary>
		/// These image names are static, so the constructor's version check changes them for every
		/// instance, including ones already created.
		/// </summary>
		static string checkedImg = "checked.png";
		static string uncheckedImg = "unchecked.png";

		Image imgChecked = new Image();
		PELRIRAInterfaceBuilder pelriraInterfaceBuilder = new PELRIRAInterfaceBuilder();

		public CustomCheckbox()
		{
			if (Constants.VERSION == Constants.PELRIRA_VERSION)
			{
				checkedImg = "checked01.png";
				uncheckedImg = "unchecked01.png";
			}

			imgChecked.Source = uncheckedImg;
			Children.Add(imgChecked);

			TapGestureRecognizer t = new TapGestureRecognizer()
			{
				Command = new Command(() =>
				{
					Checked = !(Checked ?? false);
				}),
				NumberOfTapsRequired = 1
			};

			GestureRecognizers.Add(t);

			BackgroundColor = Color.Transparent;
			WidthRequest = 25;
			HeightRequest = 25;
		}

		public bool? Checked
		{
			get
			{
				return (bool?)GetValue(CheckedProperty);
			}
			set
			{
				// SetValue runs CheckedValueChanged, which swaps the image. Bindings that call
				// SetValue directly skip this setter, so they do not raise CheckedChanged.
				SetValue(CheckedProperty, value);
				OnPropertyChanged("Checked");
				this.RaiseCheckedChanged();
			}
		}

		static void CheckedValueChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// Both null and false show the unchecked image.
			if (newValue != null && (bool)newValue)
			{
				((CustomCheckbox)bindable).imgChecked.Source = checkedImg;
			}
			else
			{
				((CustomCheckbox)bindable).imgChecked.Source = uncheckedImg;
			}
		}

		public event EventHandler CheckedChanged;

		void RaiseCheckedChanged()
		{
			CheckedChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
