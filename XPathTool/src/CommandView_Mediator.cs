/*
 * Defines what the command classes call on the main view model: a CanExecute/Execute pair for each
 * menu command, the caret position and selected text, and an event for closing the form.
 */
using System;
using System.Windows;

namespace XPathTool
{
    /// <summary>
    /// to control the view form when it launches and closes 
    /// </summary>            
    public delegate void CloseXmlFormEventHandler(Object sender, EventArgs e);
    
    public interface IMainModelView
    {
        #region menu commands
        bool EvaluateCommandCanExecute();

        void EvaluateExecute();

        /// <summary>
        /// EvaluateCommand calls this overload when its command parameter is a string and calls
        /// EvaluateExecute() for anything else, including null.
        /// </summary>
        void EvaluateExecute(string xPathQuery);

        bool SuggestCanExecute();

        void SuggestExecute();

        bool NewCanExecute();

        void NewExecute();

        bool OpenCommandCanExecute();

        void OpenCommandExecute();

        bool SaveCommandCanExecute();

        void SaveCommandExecute();

        bool CloseCommandCanExecute();

        void CloseCommandExecute();

        bool FormatCommandCanExecute();

        void FormatCommandExecute();

        bool ShowLinksCommandCanExecute();

        void ShowLinksCommandExecute();

        bool AboutCommandCanExecute();

        void AboutCommandExecute();

        bool SaveAsCommandCanExecute();

        void SaveAsCommandExecute();

        Int32 SelectionStart{get;set;}

        string SelectedXml{ get; set;}

        #endregion

        /// <summary>
        /// fires when closing command runs
        /// </summary>
        event CloseXmlFormEventHandler CloseXmlForm;
    } 
}
