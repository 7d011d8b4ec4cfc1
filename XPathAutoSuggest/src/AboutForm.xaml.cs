using System.Windows;
using System.Windows.Controls;

namespace XPathAutoSuggest
{
    /// <summary>
    /// Interaction logic for AboutForm.xaml
    /// </summary>
    public partial class AboutForm : Window
    {
        /// <summary>
        /// Opened modally by the main view model's About command.
        /// </summary>
        public AboutForm()
        {
            InitializeComponent();
        }

    }
}
