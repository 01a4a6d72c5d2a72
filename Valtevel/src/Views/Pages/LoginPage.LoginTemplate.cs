/*
 * Builds the login page's view tree in code and returns its root: a scroll view holding a black
 * grid whose second column contains login and password entries and a submit button. The entries
 * and button bind to Login, Password and LoginCommand on the inherited binding context. Styles and
 * column layout come from resources found by FindStaticResource, which checks the page first and
 * then the application.
 */
using Valtevel.Markups;
using Valtevel.Views.Pages.Base;
using Rg.Forms.Views.Controls.Buttons;
using Rg.Forms.Views.Controls.Entries;
using Rg.Forms.Views.Controls.Gestures;
using Xamarin.Forms;

namespace Valtevel.Views.Pages
{
    public partial class LoginPage : BaseContentPage
    {
        private View LoadLoginTemplate()
        {
            var scrollView = new ScrollView();
            // Passes the templated parent's BindingContext down, so the bindings below resolve
            // against it.
            scrollView.SetBinding(BindableObject.BindingContextProperty, new TemplateBinding("BindingContext"));

            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.Black
            };
            // The OnIdiom value converts implicitly to the column collection for the device idiom
            // the app runs on.
            grid.ColumnDefinitions = (OnIdiom<ColumnDefinitionCollection>)FindStaticResource("ContentGridColumnDefinitions");

            var stack = new StackLayout();
            // Index 1 places the stack in the second column defined by that resource.
            Grid.SetColumn(stack, 1);
            stack.Style = (Style)FindStaticResource("TemplateContainerStyle");
            stack.Spacing = 10;
            stack.Padding = new Thickness(0, 30, 0, 10);

            var loginEntry = new RgEntry();
            // The placeholder is resolved once, at build time, through the localization markup
            // extension with no service provider.
            loginEntry.Placeholder = (string)new LocalizeExtension { Text = "Login" }.ProvideValue(null);
            loginEntry.SetBinding(Entry.TextProperty, "Login");
            stack.Children.Add(loginEntry);

            var passwordEntry = new RgEntry { IsPassword = true };
            passwordEntry.Placeholder = (string)new LocalizeExtension { Text = "Password" }.ProvideValue(null);
            passwordEntry.SetBinding(Entry.TextProperty, "Password");
            stack.Children.Add(passwordEntry);

            var loginButton = new RgButton();
            loginButton.Style = (Style)FindStaticResource("SendButtonStyle");
            loginButton.SetBinding(RgGesturesView.ClickedCommandProperty, "LoginCommand");
            // This is a fixed literal, unlike the localized placeholders above.
            loginButton.SetValue(RgButton.TextProperty, "Войти");
            stack.Children.Add(loginButton);

            grid.Children.Add(stack);
            scrollView.Content = grid;
            return scrollView;
        }

        /// <summary>
        /// Page-level resources win over application-level ones with the same key; returns null
        /// when neither dictionary holds it, and callers cast the result directly.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
