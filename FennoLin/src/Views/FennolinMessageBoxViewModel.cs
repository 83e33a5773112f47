/*
 * Holds the bindable state for a custom message box. This covers window and message titles, button
 * captions and an OK-button clarification text. It also holds visibilities for an OK panel and an
 * OK/Cancel panel, and an optional checkbox with its text, state and command. Every setter stores
 * the value and raises PropertyChanged with the property name so bound controls refresh. Setters
 * don't compare with the old value, so assigning an equal value still raises a notification.
 */
using Prism.Commands;
using System.ComponentModel;
using System.Windows;

namespace FennoLin.Views {
    public class FennolinMessageBoxViewModel : INotifyPropertyChanged {
        #region Props

        private string _winTitle;
        public string WindowTitle {
            get { return _winTitle; }
            set {
                _winTitle = value;
                // Property names are passed as string literals, so renaming a property without
                // changing its string leaves bindings to it without updates.
                OnPropertyChanged("WindowTitle");
            }
        }

        private string _messTitle;
        public string MessageTitle {
            get { return _messTitle; }
            set {
                _messTitle = value;
                OnPropertyChanged("MessageTitle");
            }
        }
        private string _messSubtitle;
        public string MessageSubtitle {
            get { return _messSubtitle; }
            set {
                _messSubtitle = value;
                OnPropertyChanged("MessageSubtitle");
            }
        }
        private string _okButtonText;
        public string OkButtonText {
            get { return _okButtonText; }
            set {
                _okButtonText = value;
                OnPropertyChanged("OkButtonText");
            }
        }
        private string _okButtonClarificationText;
        public string OkButtonClarificationText {
            get { return _okButtonClarificationText; }
            set {
                _okButtonClarificationText = value;
                OnPropertyChanged("OkButtonClarificationText");
            }
        }
        /// <summary>
        /// Unset Visibility fields hold the enum's zero value, Visible, so the clarification text
        /// shows unless a caller collapses it.
        /// </summary>
        private Visibility _okButtonClarificationVisibility;
        public Visibility OkButtonClarificationVisibility {
            get { return _okButtonClarificationVisibility; }
            set {
                _okButtonClarificationVisibility = value;
                OnPropertyChanged("OkButtonClarificationVisibility");
            }
        }

        /// <summary>
        /// Both panel visibilities also start as Visible; a caller wanting only one panel has to
        /// collapse the other.
        /// </summary>
        private Visibility _okPanelVisibility;
        public Visibility OKPanelVisibility {
            get { return _okPanelVisibility; }
            set {
                _okPanelVisibility = value;
                OnPropertyChanged("OKPanelVisibility");
            }
        }

        private Visibility _okCancelPanelVisibility;
        public Visibility OKCancelPanelVisibility {
            get { return _okCancelPanelVisibility; }
            set {
                _okCancelPanelVisibility = value;
                OnPropertyChanged("OKCancelPanelVisibility");
            }
        }


        private Visibility _checkBoxVisibility;
        public Visibility CheckBoxVisibility {
            get { return _checkBoxVisibility; }
            set {
                _checkBoxVisibility = value;
                OnPropertyChanged("CheckBoxVisibility");
            }
        }

        /// <summary>
        /// The command takes a nullable bool and is not linked to CheckBoxState here, so the two
        /// are assigned independently.
        /// </summary>
        private DelegateCommand<bool?> _checkBoxCommand;
        public DelegateCommand<bool?> CheckBoxCommand {
            get { return _checkBoxCommand; }
            set {
                _checkBoxCommand = value;
                OnPropertyChanged("CheckBoxCommand");
            }
        }
        private string _checkBoxText;
        public string CheckBoxText {
            get { return _checkBoxText; }
            set {
                _checkBoxText = value;
                OnPropertyChanged("CheckBoxText");
            }
        }
        /// <summary>
        /// Starts as false until a caller sets it.
        /// </summary>
        private bool _checkBoxState;
        public bool CheckBoxState {
            get { return _checkBoxState; }
            set {
                _checkBoxState = value;
                OnPropertyChanged("CheckBoxState");
            }
        }

        /// <summary>
        /// Defaults to TextAlignment.Left, the enum's zero value.
        /// </summary>
        private System.Windows.TextAlignment _horizontalTextAlignment;
        public System.Windows.TextAlignment HorizontalTextAlignment {
            get { return _horizontalTextAlignment; }
            set {
                _horizontalTextAlignment = value;
                OnPropertyChanged("HorizontalTextAlignment");
            }
        }
        #endregion


        private string _cancelButtonText;
        public string CancelButtonText {
            get { return _cancelButtonText; }
            set {
                _cancelButtonText = value;
                OnPropertyChanged("CancelButtonText");
            }
        }

        #region INPC Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name) {
            // Copying the delegate to a local first means a subscriber detaching between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
