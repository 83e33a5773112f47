/*
 * Registration view code-behind that adds a bindable HeaderVisibility dependency property.
 */
using System.Windows;
using System.Windows.Controls;

namespace FennoLin.Views {
    public partial class RegisterView : UserControl {
        /// <summary>
        /// The default value is Visible. The CLR wrapper goes through GetValue/SetValue, so
        /// bindings, styles and direct assignment all act on the same value.
        /// </summary>
        public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register("HeaderVisibility", typeof(Visibility), typeof(RegisterView), new PropertyMetadata(Visibility.Visible));
        public Visibility HeaderVisibility {
            get { return (Visibility)GetValue(HeaderVisibilityProperty); }
            set { SetValue(HeaderVisibilityProperty, value); }
        }

        public RegisterView() {
            InitializeComponent();
        }
    }
}
