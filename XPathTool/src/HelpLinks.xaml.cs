/*
 * Code-behind for the help links window: it creates its view model, makes it the binding context,
 * and closes the window when the view model raises CloseLinks.
 */
using System.Windows;
using XPathTool.ViewModels;

namespace XPathTool
{
	/// <summary>
	/// Interaction logic for HelpLinks.xaml
	/// </summary>
    public partial class HelpLinks : Window
    {
        HelpLinks_ViewModel _Vm;

        public HelpLinks()
        {
            this.InitializeComponent();

            _Vm = new HelpLinks_ViewModel();
            this.DataContext = _Vm;
            _Vm.CloseLinks += new HelpLinks_ViewModel.CloseCommandDlgt(_Vm_CloseLinks);
        }

        void _Vm_CloseLinks(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
