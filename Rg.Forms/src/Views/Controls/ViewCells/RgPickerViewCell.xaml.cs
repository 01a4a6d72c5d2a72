/*
 * Picker cell that exposes its items, selection and hint color as bindable properties and makes
 * itself the binding context of its own XAML content, so that content binds to these properties
 * rather than to the row's data item. Selection events handled by OnItemSelected are passed on to
 * ItemSelected subscribers.
 */
using System;
using System.Collections;
using Rg.Forms.Views.Controls.Base;
using Rg.Forms.Views.Controls.Selectors;
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.ViewCells
{
	public partial class RgPickerViewCell : RgViewCell
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(RgPickerViewCell));
		/// <summary>
		/// Two-way by default, so a value set through SelectedItem flows back to the bound source.
		/// </summary>
		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(RgPickerViewCell), null, BindingMode.TwoWay);
		public static readonly BindableProperty BackgroundHintColorProperty = BindableProperty.Create("BackgroundHintColor", typeof(Color), typeof(RgPickerViewCell), Color.Default);

		public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set
			{
				// On object this is reference comparison, so two separately boxed 5s count as
				// different and the value is still set.
				if (SelectedItem != value)
				{
					SetValue(SelectedItemProperty, value);
				}
			}
		}

		public Color BackgroundHintColor
		{
			get { return (Color)GetValue(BackgroundHintColorProperty); }
			set { SetValue(BackgroundHintColorProperty, value); }
		}

		public RgPickerViewCell()
		{
			InitializeComponent();
			// The cell itself becomes Content's context, so Content's bindings read the properties
			// above.
			Content.BindingContext = this;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (Content != null)
			{
				// Makes the cell Content's context again after the cell's own context changes; the
				// null check skips this when there is no Content.
				Content.BindingContext = this;
			}
		}

		private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Forwards the original sender and args unchanged, and does nothing when there are no
			// subscribers.
			ItemSelected?.Invoke(sender, e);
		}
	}
}
