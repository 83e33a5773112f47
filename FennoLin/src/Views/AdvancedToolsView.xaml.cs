/*
 * Swaps the footer of the tools tab page each time the selected tab changes. The selection handler
 * passes the new tab's content to LoadFooterView. LoadFooterView looks up a DataTemplate resource
 * named after the content's type and instantiates it. It then gives the footer a DataContext that
 * depends on which shredder view is selected. Last, it pushes the selected content's DataContext
 * into the view model's CurrentToolViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FennoLin.Controls;
using FennoLin.ViewModels;
using FennoLin.Views.DriveShredder;
using FennoLin.Views.FileShred;

namespace FennoLin.Views {
    /// <summary>
    /// Interaction logic for AdvancedToolsView.xaml
    /// </summary>
    public partial class AdvancedToolsView {
        private void ToolsTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // SelectionChanged bubbles, so events raised by nested selectors inside a tab are
            // ignored and only the TabControl's own event counts.
            if (!(e.Source is TabControl))
                return;

            if (e.AddedItems.Count == 0)
                return;

            // Assumes the added item is a TabItem whose Content is a FrameworkElement; any other
            // item makes this line throw.
            LoadFooterView((FrameworkElement)(e.AddedItems[0] as TabItem).Content);
        }

        private void LoadFooterView(FrameworkElement selectedTabItemContent) {
            // For example, content of type FooView resolves to the resource key
            // FooViewFooterTemplate; a missing key yields a null template.
            var footerTemplateName = GetFooterTemplateNameFromTabItemContent(selectedTabItemContent);
            var footerTemplate = Resources[footerTemplateName] as DataTemplate;
            // Content that is not a UserControl leaves the footer, its padding and
            // CurrentToolViewModel unchanged.
            if (!(selectedTabItemContent is UserControl)) return;

            if (footerTemplate != null) {
                var footerView = (FrameworkElement)footerTemplate.LoadContent();

                if (selectedTabItemContent == fileShredderView) {
                    // A binding rather than a one-time copy, so the footer follows the file
                    // shredder view model's ActiveVM when that property reports a change.
                    footerView.SetBinding(FrameworkElement.DataContextProperty, new Binding {              
                        Source = fileShredderView,
                        Path = new PropertyPath("DataContext.ActiveVM")
                    });
                }
                else if (selectedTabItemContent == driveShredderView) {
                    // Binds to the drive shredder view's own DataContext, so replacing that
                    // DataContext also updates the footer.
                    footerView.SetBinding(FrameworkElement.DataContextProperty, new Binding {
                        Source = driveShredderView,
                        Path = new PropertyPath("DataContext")
                    });


                } else { footerView.DataContext = this.GetFooterViewDataContext(selectedTabItemContent); }

                tabPage.Footer = footerView;

                // Padding is applied only when a footer exists.
                tabPage.FooterPadding = new Thickness(20, 20, 20, 20);
            }
            else {
                // When no template is found, the footer is removed and the padding collapses to
                // zero so no empty space remains.
                tabPage.Footer = null;
                tabPage.FooterPadding = new Thickness(0);
            }
            (DataContext as AdvancedToolsViewModel).CurrentToolViewModel = selectedTabItemContent.DataContext;
        }

        private string GetFooterTemplateNameFromTabItemContent(FrameworkElement selectedTabItemContent) {
            string typeName = selectedTabItemContent.GetType().Name;
            return typeName + "FooterTemplate";
        }
        
        private object GetFooterViewDataContext(FrameworkElement selectedTabItemContent) {
            return selectedTabItemContent.DataContext;
        }

        public AdvancedToolsView() {
            InitializeComponent();
        }
    }
}
