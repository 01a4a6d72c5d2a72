/*
 * Implements a list cell that pushes its five background settings into its binding context
 * whenever that context is an RgListData. It also binds the hosted view's background to that
 * context's CurrentBackgroundColor while the cell is on screen. OnAppearing adds the binding and
 * pushes the values, and OnDisappearing removes the binding. OnPropertyChanged pushes the values
 * again whenever a tracked property or the binding context changes, so a reused cell copies its
 * settings into each new data item.
 */
using System.Collections.Generic;
using Rg.Forms.Data;
using Rg.Forms.Enumerables.ListViews;
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Cells
{
    public class RgListCell : ViewCell
    {
        /// <summary>
        /// Names of the properties whose change re-runs UpdateProperties; BindingContext is
        /// included so a new data item receives the current colors as soon as it is attached.
        /// </summary>
        private static readonly List<string> _propertiesNeedUpdate = new List<string>
        {
            nameof(SelectedBackgroundColor),
            nameof(TappedBackgroundColor),
            nameof(TappedSelectedBackgroundColor),
            nameof(BackgroundColor),
            nameof(BackgroundType),
            nameof(BindingContext)
        };

		#region BindableProperty

		/// <summary>
		/// Defaults to Transparent, while the selected and tapped colors default to Color.Default.
		/// </summary>
		public static readonly BindableProperty BackgroundColorProperty =
			BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(RgListCell), Color.Transparent);

		public static readonly BindableProperty BackgroundTypeProperty =
			BindableProperty.Create(nameof(BackgroundType), typeof(RgViewCallBackgroundType), typeof(RgListCell), RgViewCallBackgroundType.Force);

		public static readonly BindableProperty SelectedBackgroundColorProperty =
			BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(RgListCell),
				Color.Default);

		public static readonly BindableProperty TappedBackgroundColorProperty =
			BindableProperty.Create(nameof(TappedBackgroundColor), typeof(Color), typeof(RgListCell),
				Color.Default);

		public static readonly BindableProperty TappedSelectedBackgroundColorProperty =
			BindableProperty.Create(nameof(TappedSelectedBackgroundColor), typeof(Color), typeof(RgListCell),
				Color.Default);

		#endregion

		#region Property
		public Color SelectedBackgroundColor
		{
			get { return (Color) GetValue(SelectedBackgroundColorProperty); }
			set { SetValue(SelectedBackgroundColorProperty, value); }
		}

		public Color TappedBackgroundColor
		{
			get { return (Color)GetValue(TappedBackgroundColorProperty); }
			set { SetValue(TappedBackgroundColorProperty, value); }
		}

		public Color TappedSelectedBackgroundColor
		{
			get { return (Color)GetValue(TappedSelectedBackgroundColorProperty); }
			set { SetValue(TappedSelectedBackgroundColorProperty, value); }
		}

		public Color BackgroundColor
		{
			get { return (Color)GetValue(BackgroundColorProperty); }
			set { SetValue(BackgroundColorProperty, value); }
		}

		public RgViewCallBackgroundType BackgroundType
		{
			get { return (RgViewCallBackgroundType)GetValue(BackgroundTypeProperty); }
			set { SetValue(BackgroundTypeProperty, value); }
		}

		#endregion

		#region LifeCycle

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The path is resolved against the view's binding context, which it inherits from the
			// cell, so the view's background follows whatever color the data item currently
			// exposes.
			View?.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CurrentBackgroundColor"));
			UpdateProperties();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Drops the binding added in OnAppearing, so a cell that is off screen no longer
			// tracks its data item's color.
			View?.RemoveBinding(VisualElement.BackgroundColorProperty);
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (_propertiesNeedUpdate.Contains(propertyName))
			{
				UpdateProperties();
			}
		}

		#endregion


		private void UpdateProperties()
		{
			// Any other context type, including null, is ignored and nothing is written.
			RgListData data = BindingContext as RgListData;
			if (data != null)
			{
				data.BackgroundColor = BackgroundColor;
				data.BackgroundType = BackgroundType;
				data.SelectedBackgroundColor = SelectedBackgroundColor;
				data.TappedBackgroundColor = TappedBackgroundColor;
				data.TappedSelectedBackgroundColor = TappedSelectedBackgroundColor;
			}
		}

	}
}
