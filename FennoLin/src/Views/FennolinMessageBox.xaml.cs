/*
 * Defines the app's modal message dialog and a static helper that builds its view model from the
 * call's arguments and shows it. The box type picks which button panel is visible, and optional
 * parts collapse when unused. The OK handler closes the dialog with a true result, which the
 * helper turns into 0; any other close yields 1.
 */
using System.Linq;
using System.Windows;
using Prism.Commands;

namespace FennoLin.Views
{
    /// <summary>
    /// OK shows only the OK panel; OKCancel shows only the OK-and-Cancel panel.
    /// </summary>
    public enum FennoLinMessageBoxType
    {
        OK,
        OKCancel
    }

    /// <summary>
    /// The app's message dialog, on a FennolinMessageBoxViewModel.
    /// </summary>
    public partial class FennolinMessageBox : Window
    {
        public FennolinMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the message modally over the active window; 0 when the user chose OK, 1 otherwise.
        /// </summary>
        public static int ShowDialog(string windowTitle, string messageTitle, string messageSubtitle, FennoLinMessageBoxType type,
            string okButtonText, bool showCheckBox, bool checkBoxState, string checkBoxText, DelegateCommand<bool?> checkBoxCommand,
            double width, double height, TextAlignment textAlignment, string cancelButtonText, string okButtonClarificationText)
        {
            var box = new FennolinMessageBox
            {
                Width = width,
                Height = height,
                Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive),
                DataContext = new FennolinMessageBoxViewModel
                {
                    WindowTitle = windowTitle,
                    MessageTitle = messageTitle,
                    MessageSubtitle = messageSubtitle,
                    OkButtonText = okButtonText,
                    CancelButtonText = cancelButtonText,
                    OKPanelVisibility = type == FennoLinMessageBoxType.OK ? Visibility.Visible : Visibility.Collapsed,
                    OKCancelPanelVisibility = type == FennoLinMessageBoxType.OKCancel ? Visibility.Visible : Visibility.Collapsed,
                    CheckBoxVisibility = showCheckBox ? Visibility.Visible : Visibility.Collapsed,
                    CheckBoxState = checkBoxState,
                    CheckBoxText = checkBoxText,
                    CheckBoxCommand = checkBoxCommand,
                    OkButtonClarificationText = okButtonClarificationText,
                    OkButtonClarificationVisibility = string.IsNullOrEmpty(okButtonClarificationText) ? Visibility.Collapsed : Visibility.Visible,
                    HorizontalTextAlignment = textAlignment
                }
            };
            // ShowDialog blocks until the dialog closes; only Ok_Click makes it return true, and
            // every other result maps to 1.
            return box.ShowDialog() == true ? 0 : 1;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // On a window shown with ShowDialog, setting DialogResult also closes the window.
            DialogResult = true;
        }
    }
}
