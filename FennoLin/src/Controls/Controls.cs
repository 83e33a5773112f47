using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FennoLin.Controls
{
    /// <summary>
    /// A page whose content fills the space above its footer.
    /// </summary>
    public class TabPage : DockPanel
    {
        private readonly ContentPresenter _footer = new ContentPresenter();

        public TabPage()
        {
            SetDock(_footer, Dock.Bottom);
            Children.Add(_footer);
        }

        public object Footer
        {
            get { return _footer.Content; }
            set { _footer.Content = value; }
        }

        public Thickness FooterPadding
        {
            get { return _footer.Margin; }
            set { _footer.Margin = value; }
        }
    }

    public class ExpandableGroupBox : Expander
    {
    }

    public delegate void ItemClickEventHandler(object sender, int itemIndex);

    /// <summary>
    /// The steps of a task as a list; clicking a step raises ItemClick with its index.
    /// </summary>
    public class StepControl : ListBox
    {
        public event ItemClickEventHandler ItemClick;

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (SelectedIndex >= 0)
                ItemClick?.Invoke(this, SelectedIndex);
        }
    }
}
