/*
 * View model for a help-links view. It exposes two commands bound to itself: one starts the URI
 * passed as the command parameter, and one raises CloseLinks so the owner can dismiss the view.
 * Both commands are always enabled.
 */
using System;
using System.Diagnostics ;
using XPathTool;

namespace XPathAutoSuggest.ViewModels
{
    public class HelpLinks_ViewModel:IHelpLinksVM, IXPathToolVm
    {
        public delegate void CloseCommandDlgt(object sender, EventArgs e);
        /// <summary>
        /// The owner of the view subscribes here to learn when the links should close.
        /// </summary>
        public event CloseCommandDlgt CloseLinks;

        private GoLinksCommand _GoLinksCommand;
        private CloseLinksCommand _CloseLinksCommand;

        public HelpLinks_ViewModel(): base()
        {
            _GoLinksCommand = new GoLinksCommand(this);
            _CloseLinksCommand = new CloseLinksCommand(this);
        } 

        public GoLinksCommand GoLinksCommand { get { return _GoLinksCommand; } }
        public CloseLinksCommand CloseLinksCommand { get { return _CloseLinksCommand; } }
     

        public bool GoLinksCommandCanExecute()
        {
            return true;
        }

        public void GoLinksCommandExecute(string uri)
        {
            // Exceptions from Process.Start, for example when nothing is associated with the
            // string, reach the command's caller.
            Process.Start(uri);
        }


        public bool CloseLinksCommandCanExecute()
        {
            return true; 
        }

        public void CloseLinksCommandExecute()
        {
            // trigger the help close ...
            if (CloseLinks != null)
            {
                // With no subscriber, the close request is dropped.
                CloseLinks(this, new EventArgs());
            }
        }
    }
}
