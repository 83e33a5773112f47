/*
 * Holds the four bindable strings, a header and three text lines, for one home navigation item.
 * Each setter goes through Prism's SetProperty, which stores the value and raises PropertyChanged
 * only when the value differs from the current one, and the class contains no other logic.
 */
using Prism.Mvvm;

namespace FennoLin.ViewModels
{
    public class HomeNavigationItemViewModel : BindableBase
    {
        #region HeaderText property

        private string _headerText;

        public string HeaderText
        {
            get { return _headerText; }
            set
            {
                SetProperty(ref _headerText, value);
            }
        }
        #endregion

        #region TextLineOne property

        private string _textLineOne;

        public string TextLineOne
        {
            get { return _textLineOne; }
            set
            {
                SetProperty(ref _textLineOne, value);
            }
        }
        #endregion

        #region TextLineTwo property

        private string _textLineTwo;

        public string TextLineTwo
        {
            get { return _textLineTwo; }
            set
            {
                SetProperty(ref _textLineTwo, value);
            }
        }
        #endregion

        #region TextLineThree property

        private string _textLineThree;

        public string TextLineThree
        {
            get { return _textLineThree; }
            set
            {
                SetProperty(ref _textLineThree, value);
            }
        }


        #endregion

    }
}
