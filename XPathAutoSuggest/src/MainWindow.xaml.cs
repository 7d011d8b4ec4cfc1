using System.Windows;
using System.Windows.Controls;
using XPathTool;

namespace XPathAutoSuggest
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The window owns its view model; the menus, boxes and status bar bind to it.
        /// </summary>
        ModelView_MainWindow _Vm;

        public MainWindow()
        {
            InitializeComponent();

            _Vm = new ModelView_MainWindow(new XmlHelper(), new FileIOHelper());
            this.DataContext = _Vm;
            // Closing is driven by the view model's CloseXmlForm event.
            _Vm.CloseXmlForm += new CloseXmlFormEventHandler(_Vm_CloseXmlForm);
        }

        void _Vm_CloseXmlForm(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// TextBox selection is not bindable, so the selected text and its offset are handed on here.
        /// </summary>
        void XmlText_SelectionChanged(object sender, RoutedEventArgs e)
        {
            _Vm.SelectionStart = XmlText.SelectionStart;
            _Vm.SelectedXml = XmlText.SelectedText;
        }

        /// <summary>
        /// Picking a suggestion evaluates its query; clearing the list picks nothing.
        /// </summary>
        void Suggestions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            QueryDescPair pair = Suggestions.SelectedItem as QueryDescPair;
            if (pair != null)
            {
                _Vm.EvaluateCommand.Execute(pair.Query);
            }
        }
    }
}
