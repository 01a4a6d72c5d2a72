using Valtevel.Views.Pages.Base;
using Xamarin.Forms;

namespace Valtevel.Views.Pages
{
    public partial class LoginPage : BaseContentPage
    {
        public LoginPage()
        {
            // Builds the page in code (LoginPage.InitializeComponent.cs).
            InitializeComponent();

        }

        /// <summary>
        /// Builds the sign-in form each time LoginTemplate is applied.
        /// </summary>
        private class LoginTemplateLoader
        {
            public object[] parentValues;
            public LoginPage root;

            public object LoadDataTemplate()
            {
                return root.LoadLoginTemplate();
            }
        }

        /// <summary>
        /// Builds the sign-up form each time RegistrationTemplate is applied; parentValues[1] is
        /// the page's resource dictionary its template looks in. A templated view hands no
        /// binding context to its template's content, so the form takes the page's.
        /// </summary>
        private class RegistrationTemplateLoader
        {
            public object[] parentValues;
            public LoginPage root;

            public object LoadDataTemplate()
            {
                var view = new RegistrationView((ResourceDictionary)parentValues[1]);
                view.SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: root));
                return view;
            }
        }
    }
}
