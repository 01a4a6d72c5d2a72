/*
 * Builds the login page in code: local styles and resources, a logo header, two tab buttons, and a
 * form area whose template switches on IsRegistration.
 */
using Valtevel.Converters;
using Valtevel.Markups;
using Valtevel.Resources;
using Valtevel.Views.Controls.Buttons;
using Valtevel.Views.Pages.Base;
using Rg.Forms.Views.Controls.Buttons;
using Rg.Forms.Views.Controls.Entries;
using Rg.Forms.Views.Controls.Gestures;
using Rg.Forms.Views.Controls.Selectors;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Valtevel.Views.Pages
{
	public partial class LoginPage : BaseContentPage
	{
		/// <summary>
		/// Both tabs bind TabButtonClicked; the parameter false or true tells which was pressed.
		/// </summary>
		private void InitializeComponent()
		{
			Title = AppResources.Registration;

			var appResources = Application.Current.Resources;
			var resources = new ResourceDictionary();
			Resources = resources;

			var tabButtonStyle = new Style(typeof(LineTabButton));
			tabButtonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = appResources["MainColor"] });
			tabButtonStyle.Setters.Add(new Setter { Property = LineTabButton.TintColorProperty, Value = appResources["GreenAcentColor"] });
			tabButtonStyle.Setters.Add(new Setter { Property = RgGesturesButton.TouchBackgroundColorProperty, Value = appResources["LightMainColor"] });
			tabButtonStyle.Setters.Add(new Setter { Property = LineTabButton.FontSizeProperty, Value = 12d });
			resources.Add(tabButtonStyle);

			var entryStyle = new Style(typeof(RgEntry));
			entryStyle.ApplyToDerivedTypes = true;
			entryStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
			entryStyle.Setters.Add(new Setter { Property = RgEntry.BackgroundHintColorProperty, Value = appResources["LightGrayColor"] });
			entryStyle.Setters.Add(new Setter { Property = Entry.PlaceholderColorProperty, Value = appResources["LightGrayColor"] });
			entryStyle.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = Color.White });
			entryStyle.Setters.Add(new Setter { Property = Entry.FontSizeProperty, Value = 12d });
			resources.Add(entryStyle);

			var pickerHintColor = new OnPlatform<Color>();
			pickerHintColor.Android = (Color)appResources["LightGrayColor"];
			pickerHintColor.iOS = Color.Transparent;

			var pickerStyle = new Style(typeof(RgPicker));
			pickerStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
			pickerStyle.Setters.Add(new Setter { Property = RgPicker.HintColorProperty, Value = (Color)pickerHintColor });
			pickerStyle.Setters.Add(new Setter { Property = RgPicker.PlaceholderColorProperty, Value = appResources["LightGrayColor"] });
			pickerStyle.Setters.Add(new Setter { Property = Picker.TextColorProperty, Value = Color.White });
			pickerStyle.Setters.Add(new Setter { Property = RgPicker.FontSizeProperty, Value = 12d });
			resources.Add(pickerStyle);

			var sendButtonStyle = new Style(typeof(RgButton));
			sendButtonStyle.BasedOn = (Style)appResources["CornerButtonStyle"];
			sendButtonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = appResources["GreenAcentColor"] });
			resources.Add("SendButtonStyle", sendButtonStyle);

			var templateContainerStyle = new Style(typeof(StackLayout));
			templateContainerStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
			resources.Add("TemplateContainerStyle", templateContainerStyle);

			var phoneColumns = new ColumnDefinitionCollection();
			phoneColumns.Add(new ColumnDefinition { Width = new GridLength(20) });
			phoneColumns.Add(new ColumnDefinition { Width = GridLength.Star });
			phoneColumns.Add(new ColumnDefinition { Width = new GridLength(20) });

			var tabletColumns = new ColumnDefinitionCollection();
			tabletColumns.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
			tabletColumns.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
			tabletColumns.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

			var contentGridColumns = new OnIdiom<ColumnDefinitionCollection>();
			contentGridColumns.Phone = phoneColumns;
			contentGridColumns.Tablet = tabletColumns;
			resources.Add("ContentGridColumnDefinitions", contentGridColumns);

			var boolReversConverter = new BoolReversConverter();
			var stringToUpperConverter = new StringToUpperConverter();
			resources.Add("BoolReversConverter", boolReversConverter);
			resources.Add("StringToUpperConverter", stringToUpperConverter);
			resources.Add("TrueBoolean", true);
			resources.Add("FalseBoolean", false);

			var loginTemplate = new ControlTemplate();
			var loginTemplateLoader = new LoginTemplateLoader();
			loginTemplateLoader.parentValues = new object[] { loginTemplate, resources, this };
			loginTemplateLoader.root = this;
			((IDataTemplate)loginTemplate).LoadTemplate = loginTemplateLoader.LoadDataTemplate;
			resources.Add("LoginTemplate", loginTemplate);

			var registrationTemplate = new ControlTemplate();
			var registrationTemplateLoader = new RegistrationTemplateLoader();
			registrationTemplateLoader.parentValues = new object[] { registrationTemplate, resources, this };
			registrationTemplateLoader.root = this;
			((IDataTemplate)registrationTemplate).LoadTemplate = registrationTemplateLoader.LoadDataTemplate;
			resources.Add("RegistrationTemplate", registrationTemplate);

			var grid = new Grid
			{
				BackgroundColor = Color.Black,
				RowSpacing = 0,
				ColumnSpacing = 0
			};
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(48) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

			var headerPadding = new OnPlatform<Thickness>();
			headerPadding.iOS = new Thickness(0, 20, 0, 0);
			headerPadding.Android = new Thickness(0);

			var header = new AbsoluteLayout();
			Grid.SetRow(header, 0);
			Grid.SetColumnSpan(header, 2);
			header.BackgroundColor = (Color)appResources["MainColor"];
			header.Padding = headerPadding;

			var logo = new Image
			{
				Source = "login_logo",
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			AbsoluteLayout.SetLayoutFlags(logo, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(logo, new Rectangle(0.5, 0.5, 0.6, 0.6));
			header.Children.Add(logo);
			grid.Children.Add(header);

			var signInButton = new LineTabButton();
			Grid.SetRow(signInButton, 1);
			Grid.SetColumn(signInButton, 0);
			signInButton.SetBinding(RgGesturesView.ClickedCommandProperty, new Binding("TabButtonClicked"));
			signInButton.SetValue(RgGesturesView.ClickedCommandParameterProperty, false);
			signInButton.SetBinding(LineTabButton.IsSelectedProperty, new Binding("IsRegistration", converter: boolReversConverter));
			signInButton.Text = (string)new LocalizeExtension { Text = "SignIn", Converter = stringToUpperConverter }.ProvideValue(null);
			grid.Children.Add(signInButton);

			var signUpButton = new LineTabButton();
			Grid.SetRow(signUpButton, 1);
			Grid.SetColumn(signUpButton, 1);
			signUpButton.SetBinding(RgGesturesView.ClickedCommandProperty, new Binding("TabButtonClicked"));
			signUpButton.SetValue(RgGesturesView.ClickedCommandParameterProperty, true);
			signUpButton.SetBinding(LineTabButton.IsSelectedProperty, new Binding("IsRegistration"));
			signUpButton.Text = (string)new LocalizeExtension { Text = "SignUp", Converter = stringToUpperConverter }.ProvideValue(null);
			grid.Children.Add(signUpButton);

			var formContainer = new ContentView();
			Grid.SetRow(formContainer, 2);
			Grid.SetColumn(formContainer, 0);
			Grid.SetColumnSpan(formContainer, 2);

			var loginTrigger = new DataTrigger(typeof(ContentView))
			{
				Binding = new Binding("IsRegistration"),
				Value = false
			};
			loginTrigger.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = loginTemplate });
			formContainer.Triggers.Add(loginTrigger);

			var registrationTrigger = new DataTrigger(typeof(ContentView))
			{
				Binding = new Binding("IsRegistration"),
				Value = true
			};
			registrationTrigger.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = registrationTemplate });
			formContainer.Triggers.Add(registrationTrigger);

			grid.Children.Add(formContainer);

			Content = grid;
		}
	}
}
