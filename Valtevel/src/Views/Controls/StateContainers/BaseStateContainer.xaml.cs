/*
 * Extends StateContainer with two bindable properties, a reconnect command and a flag for showing
 * a reconnect button, with its layout built from the paired XAML.
 */
using System.Windows.Input;
using Rg.Forms.Views.Controls.StateContainer;
using Xamarin.Forms;

namespace Valtevel.Views.Controls.StateContainers
{
    public partial class BaseStateContainer : StateContainer
    {
        public ICommand ReConnectCommand
        {
            get { return (ICommand)GetValue(ReConnectCommandProperty); }
            set { SetValue(ReConnectCommandProperty, value); }
        }
        /// <summary>
        /// Registered TwoWay with a null default, so no command runs until a binding or setter
        /// supplies one.
        /// </summary>
        public static readonly BindableProperty ReConnectCommandProperty =
            BindableProperty.Create("ReConnectCommand", typeof(ICommand), typeof(BaseStateContainer), null, BindingMode.TwoWay);

        public bool ShowReConnectButton
        {
            get { return (bool)GetValue(ShowReConnectButtonProperty); }
            set { SetValue(ShowReConnectButtonProperty, value); }
        }
        /// <summary>
        /// Defaults to false, so the button stays hidden unless bound or set.
        /// </summary>
        public static readonly BindableProperty ShowReConnectButtonProperty =
            BindableProperty.Create("ShowReConnectButton", typeof(bool), typeof(BaseStateContainer), false, BindingMode.TwoWay);


        public BaseStateContainer()
        {
            // Builds the control tree from the XAML markup.
            InitializeComponent();
        }
    }
}
