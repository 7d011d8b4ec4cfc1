/*
 * Serves as the view model for the main XPath window. It holds the working XML text, the current
 * query, its result, the selection and the suggestion list as bindable state. It also exposes
 * command objects built around this instance. Text arrives from a sample resource, an opened file
 * or the editor, is parsed with XmlDocument when evaluating or suggesting, and is written out by
 * the save paths. A private dirty flag is set when the text changes and cleared after a save or
 * New, and it decides whether closing asks to save. Closing is reported through the CloseXmlForm
 * event rather than by closing a window here.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Input;
using System.Xml;
using System.Xml.XPath;
using XPathAutoSuggest;
using System.Xml.Linq;

namespace XPathTool
{
    /// <summary>
    /// Deriving from DependencyObject lets the dependency properties registered below keep their
    /// values on this instance and notify bindings of changes.
    /// </summary>
    public class ModelView_MainWindow : DependencyObject, IMainModelView, IXPathToolVm
    {
        private ICommand _EvaluateCommand;
        private ICommand _SuggestCommand;
        private ICommand _SaveCommand;
        private ICommand _NewCommand;
        private ICommand _OpenCommand;
        private ICommand _CloseCommand;
        private ICommand _FormatCommand;
        private ICommand _ShowLinksCommand;
        private ICommand _AboutCommand;
        private SaveAsCommand _SaveAsCommand;

        /// <summary>
        /// Empty until a file is chosen in an open or save dialog; SaveCommandExecute treats empty
        /// as no name known yet.
        /// </summary>
        private string _FileName = string.Empty;
        /// <summary>
        /// True when the text has changed since the last save, New or file choice;
        /// CloseCommandExecute reads it to decide whether to ask about saving.
        /// </summary>
        private bool _IsDirty = false;

        //  I/F members
        private IXPathUtility _XPathUtility;
        /// <summary>
        /// Filled by SuggestExecute and emptied when a suggestion run starts or SelectedXml is
        /// assigned; a non-empty list enables evaluation.
        /// </summary>
        private ObservableCollection<QueryDescPair> _QuerySuggestions;
        /// <summary>
        /// Raised by CloseCommandExecute once closing is allowed; with no subscriber, nothing
        /// closes.
        /// </summary>
        public event CloseXmlFormEventHandler CloseXmlForm;


        /// <summary>
        /// Dependency property to store working Xml
        /// </summary>
        public static DependencyProperty FormattedXmlProperty =
          DependencyProperty.Register("FormattedXml", typeof(string), typeof(ModelView_MainWindow),
                                      new UIPropertyMetadata("", OnFormattedXmlChanged));
        /// <summary>
        /// Informational status messages
        /// </summary>
        public static readonly DependencyProperty StatusInfoProperty =
          DependencyProperty.Register("StatusInfo", typeof(string), typeof(ModelView_MainWindow),
                                      new UIPropertyMetadata(""));
        /// <summary>
        /// Cursor position inside Xml textbox
        /// </summary>
        public static readonly DependencyProperty SelectionStartProperty =
          DependencyProperty.Register("SelectionStart", typeof(int), typeof(ModelView_MainWindow),
                                      new UIPropertyMetadata(0));

        /// <summary>
        /// Result of last XPath query performed
        /// </summary>
        public static DependencyProperty XPathResultsProperty =
          DependencyProperty.Register("XPathResults", typeof(string), typeof(ModelView_MainWindow),
                                      new UIPropertyMetadata(""));
        /// <summary>
        /// Selected text in Xml textbox
        /// </summary>
        public static DependencyProperty SelectedXmlProperty =
          DependencyProperty.Register("SelectedXml", typeof(string), typeof(ModelView_MainWindow),
                                      new UIPropertyMetadata(""));
        /// <summary>
        /// XPath query to edit/run
        /// </summary>
        public static readonly DependencyProperty XPathQueryProperty =
          DependencyProperty.Register("XPathQuery", typeof(string), typeof(ModelView_MainWindow),
                                      new UIPropertyMetadata(""));






        public ModelView_MainWindow()
        {
            // Reads the string named sampleXml from the assembly's compiled resources, so the
            // editor starts with example content.
            System.Resources.ResourceManager rm = new System.Resources.ResourceManager("XPathTool.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());

            // load example test file 
            this.FormattedXml = rm.GetString("sampleXml");


            // Each command receives this instance as its owner, and the public properties below
            // only return these same objects.
            _EvaluateCommand = new EvaluateCommand(this);
            _SuggestCommand = new SuggestCommand(this);
            _SaveCommand = new SaveCommand(this);
            _NewCommand = new NewCommand(this);
            _OpenCommand = new OpenCommand(this);
            _CloseCommand = new CloseCommand(this);
            _FormatCommand = new FormattCommand(this);
            _ShowLinksCommand = new ShowLinksCommand(this);
            _AboutCommand = new AboutCommand(this);
            _SaveAsCommand = new SaveAsCommand(this);

            _QuerySuggestions = new ObservableCollection<QueryDescPair>();
            // Loading the sample text above went through the setter and marked the document dirty;
            // clearing the flag here means closing right after start-up does not ask to save the
            // sample.
            _IsDirty = false;
        }


        /// <summary>
        /// Chains to the parameterless constructor first, then stores the helper that
        /// SuggestExecute uses to build queries.
        /// </summary>
        public ModelView_MainWindow(IXPathUtility xPathHelper) : this()
        {
            _XPathUtility = xPathHelper;
        }


        public ICommand EvaluateCommand
        {
            get { return _EvaluateCommand; }
        }
        public ICommand SuggestCommand
        {
            get { return _SuggestCommand; }
        }
        public ICommand SaveCommand
        {
            get { return _SaveCommand; }
        }
        public ICommand NewCommand
        {
            get { return _NewCommand; }
        }
        public ICommand OpenCommand
        {
            get { return _OpenCommand; }
        }
        public ICommand CloseCommand
        {
            get { return _CloseCommand; }
        }
        public ICommand FormatCommand
        {
            get { return _FormatCommand; }
        }
        public ICommand ShowLinksCommand
        {
            get { return _ShowLinksCommand; }
        }
        public ICommand AboutCommand
        {
            get { return _AboutCommand; }
        }
        public SaveAsCommand SaveAsCommand
        {
            get { return _SaveAsCommand; }
        }

        /// <summary>
        /// Text representation of Xml that we may or may not write to file
        /// </summary>
        public string FormattedXml
        {
            get { return (string)this.GetValue(FormattedXmlProperty); }
            set
            {
                this.SetValue(FormattedXmlProperty, value);
                // The setter sets the flag without comparing values, so any code assignment marks
                // the document dirty, even of identical text. OnFormattedXmlChanged covers changes
                // that do not pass through this setter.
                _IsDirty = true;
            }
        }
        /// <summary>
        /// A binding sets the value without the setter, so an edit in the view marks the document
        /// dirty here.
        /// </summary>
        private static void OnFormattedXmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ModelView_MainWindow)d)._IsDirty = true;
        }
        /// <summary>
        /// Info strings like "saved file xxx"
        /// </summary>
        public string StatusInfo
        {
            get { return (string)this.GetValue(StatusInfoProperty); }
            set { this.SetValue(StatusInfoProperty, value); }
        }
        /// <summary>
        /// Cursor position indide Xml textbox
        /// </summary>
        public int SelectionStart
        {
            get { return (int)this.GetValue(SelectionStartProperty); }
            set { this.SetValue(SelectionStartProperty, value); }
        }
        /// <summary>
        /// Results of most recetnly run XPath query
        /// </summary>
        public string XPathResults
        {
            get { return (string)this.GetValue(XPathResultsProperty); }
            set { this.SetValue(XPathResultsProperty, value); }
        }
        /// <summary>
        /// String matching actively selected text in Xml textbox
        /// </summary>
        public string SelectedXml
        {
            get { return (string)this.GetValue(SelectedXmlProperty); }
            set
            {
                this.SetValue(SelectedXmlProperty, value);
                // Old suggestions belong to the previous selection and are dropped. This happens
                // only for assignments through this property, and an empty list disables
                // evaluation unless a query is typed.
                _QuerySuggestions.Clear();
            }
        }

        /// <summary>
        /// Latest XPath query submitted to generate "XPathResults"
        /// </summary>
        public string XPathQuery
        {
            get { return (string)this.GetValue(XPathQueryProperty); }
            set { this.SetValue(XPathQueryProperty, value); }
        }
        /// <summary>
        /// From SelectedXml, generate full list of possible Xpath expressions
        /// that will find the selected text in the Xml.
        /// </summary>
        public ObservableCollection<QueryDescPair> QuerySuggestions
        {
            get { return _QuerySuggestions; }
        }

        
        // The 'can' functions determine which menus are enabled #######################

        public bool SaveCommandCanExecute()
        {
            // Null and empty text both disable saving.
            if (string.IsNullOrEmpty(this.FormattedXml))
                return false;
            else
                return true;
        }

        public bool NewCanExecute()
        {
            return true;
        }
        public bool OpenCommandCanExecute()
        {
            return true;
        }
        public bool SuggestCanExecute()
        {
            // Suggestions need selected text to search for.
            if (string.IsNullOrEmpty(this.SelectedXml))
                return false;
            else
                return true;
        }
        public bool FormatCommandCanExecute()
        {
            if (string.IsNullOrEmpty(this.FormattedXml))
                return false;
            else
                return true;
        }
        public bool CloseCommandCanExecute()
        {
            return true;
        }
        public bool ShowLinksCommandCanExecute()
        {
            return true;
        }
        public bool AboutCommandCanExecute()
        {
            return true;
        }
        public bool SaveAsCommandCanExecute()
        {
            if (FormattedXml.Length == 0)
                return false;
            else
                return true;
        }

        public bool EvaluateCommandCanExecute()
        {
            // Enabled by either a typed query or a list of suggestions; for example, an empty
            // query with three suggestions is still enabled.
            if ((this.QuerySuggestions.Count > 0) || (!string.IsNullOrEmpty(XPathQuery)))
                return true;
            else
                return false;
        }




        public void SaveCommandExecute()
        {
            // Only the first save, or a save after New, asks for a name; later saves reuse it.
            if (string.IsNullOrEmpty(_FileName))
            {
                _FileName = GetFileName();
            }

            // A cancelled dialog leaves the name empty, so nothing is written and the dirty flag
            // keeps its value.
            if (!string.IsNullOrEmpty(_FileName))
            {
                SaveToFile();
            }
        }
        public void SaveAsCommandExecute()
        {
            // Always asks and replaces the current name; on cancel the name becomes empty, so a
            // later Save asks again.
            _FileName = GetFileName();

            if (!string.IsNullOrEmpty(_FileName))
            {
                SaveToFile();
            }

        }
        public void OpenCommandExecute()
        {
            // GetOpenFileName sets _FileName only when the user confirms the dialog.
            if (this.GetOpenFileName())
            {
                using (StreamReader sr = File.OpenText(_FileName))
                {
                    var xml = sr.ReadToEnd();

                    // Validation only chooses between the status text and the error box; the text
                    // is loaded either way.
                    string reason = ValidateXml(xml);
                    if (string.IsNullOrEmpty(reason))
                    {
                        this.StatusInfo = "Loaded file '" + _FileName + "'";
                    }
                    else
                    {
                        this.StatusInfo = reason;
                        MessageBox.Show("Your file is not well-formatted XML, the error message is\r\n\r\n" + reason, "Bad XML", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }


                    this.FormattedXml = xml;
                }
            }
        }
        
        public void NewExecute()
        {
            // Forgets the file name so the next Save asks for one; the text assignment below marks
            // the document dirty, so the flag is cleared after it.
            _FileName = string.Empty;
            this.FormattedXml = string.Empty;
            _IsDirty = false;
        }
        public void EvaluateExecute()
        {
            // Runs whatever query is currently in the bound query property.
            EvaluateExecute(XPathQuery);
        }
        public void SuggestExecute()
        {
            // Starting from an empty list and query keeps evaluation disabled if parsing fails
            // below.
            this._QuerySuggestions.Clear();
            this.XPathQuery = string.Empty;

            XmlDocument xdoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the text are not fetched.
            xdoc.XmlResolver = null;
            StringReader srd = new StringReader(this.FormattedXml);
            try
            {
                // validate document
                xdoc.Load(srd);

                // query method
                ObservableCollection<QueryDescPair> qs =
                  _XPathUtility.GetXPathQueries(this.FormattedXml, this.SelectedXml, this.SelectionStart);

                // build suggestion list of results
                foreach (QueryDescPair query in qs)
                {
                    // Items are added to the existing collection rather than replacing it, because
                    // QuerySuggestions always returns this one instance and bindings see each
                    // addition.
                    _QuerySuggestions.Add(query);
                }

                // For example, three queries for the selection 'book' at position 42 give
                // "Generated 3 queries to find 'book' at position 42".
                this.StatusInfo = string.Format("Generated {0} queries to find '{1}' at position {2}",
                    _QuerySuggestions.Count, this.SelectedXml, this.SelectionStart);

            }
            catch (XmlException e)
            {
                // Only parse errors are caught here; they are reported with the line and position
                // taken from the exception.
                MessageBox.Show("Error parsing your XML: " +
                                "\r\nLine:     " + e.LineNumber +
                                "\r\nPosition: " + e.LinePosition +
                                "\r\nMessage:  " + e.Message, "Invalid XML", MessageBoxButton.OK, MessageBoxImage.Hand);
            }


        }
        public void FormatCommandExecute()
        {
            try
            {
                // XElement holds only the root element, so the XML declaration and anything
                // outside the root are dropped from the text, and the old layout's whitespace is
                // dropped so the text is indented anew. On a parse failure the message goes to the
                // status line and the text is left unchanged.
                this.FormattedXml = XElement.Parse(this.FormattedXml, LoadOptions.None).ToString();
                // A successful format clears any earlier error message from the status line.
                this.StatusInfo = string.Empty;
            }
            catch (Exception e)
            {
                this.StatusInfo = e.Message;
            }
        }
        public void ShowLinksCommandExecute()
        {
            // Opens the links window modally; this call returns only after that window closes.
            HelpLinks lif = new HelpLinks();
            lif.ShowDialog();
        }

        /// <summary>
        /// Given an XPath query, evaluate that against our current working Xml,
        /// and muck aboutwith labels on edit controls
        /// </summary>
        /// <param name="inXpathQuery"></param>
        public void EvaluateExecute(string inXpathQuery)
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            StringReader srd = new StringReader(this.FormattedXml);
            try
            {
                xdoc.Load(srd);

                // An invalid expression throws an XPathException, which the general handler below
                // catches; a valid query with no match gives an empty list.
                XmlNodeList list = xdoc.SelectNodes(inXpathQuery);

                if (list == null || list.Count == 0)
                {
                    XPathResults = "No hits";
                }
                else
                {
                    // Only the first node's text is shown. For example, three matching nodes whose
                    // first text is 9.99 give "9.99  (3 total hits)".
                    if (list.Count == 1)
                        XPathResults = list[0].InnerText;
                    else
                        XPathResults = list[0].InnerText + "  (" + list.Count + " total hits)";
                }
            }
            catch (XmlException x)
            {
                // A parse error replaces the result text; its line and position go only to the
                // console.
                XPathResults = x.Message;
                System.Console.WriteLine(x.LineNumber);
                System.Console.WriteLine(x.LinePosition);
            }
            catch (Exception e)
            {
                XPathResults = e.Message;
            }

            // The query is stored after the attempt, so a query passed in, such as a chosen
            // suggestion, becomes the current query whether or not it succeeded.
            this.XPathQuery = inXpathQuery;
        }
        public void CloseCommandExecute()
        {
            if (_IsDirty)
            {
                MessageBoxResult result = MessageBox.Show("Changes will be lost, do you want to save them now?", "Click Yes to Save", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                // Cancel keeps the window open. Yes saves before closing, and keeps the window open
                // when nothing was saved. No closes without saving.
                if (result == MessageBoxResult.Cancel)
                    return;
                else if (result == MessageBoxResult.Yes)
                {
                    SaveCommandExecute();
                    if (_IsDirty)
                        return;
                }
            }

            if (this.CloseXmlForm != null)
            {
                this.CloseXmlForm(this, System.EventArgs.Empty);
            }
        }
        public void AboutCommandExecute()
        {
            // Shown modally, like the links window.
            AboutForm aboutForm = new AboutForm();
            aboutForm.ShowDialog();
        }

        //
        // Utility subroutines  #########################################################
        //

        /// <summary>
        /// Using the XmlDocument can class parse XML,
        /// and return a string comprising error information as appropriate
        /// </summary>
        /// <param name="xml"></param>
        public string ValidateXml(string xml)
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            StringReader srd = new StringReader(xml);

            try
            {
                xdoc.Load(srd);
            }
            catch (Exception x)
            {
                // The message of any exception is returned, not only that of XmlException, so
                // callers see failure only as non-empty text.
                return x.Message;
            }

            return string.Empty;
        }
        private void SaveToFile()
        {
            // File.CreateText creates the file or overwrites an existing one.
            using (StreamWriter sw = File.CreateText(_FileName))
            {
                sw.Write(this.FormattedXml);
            }
            // The flag is cleared only after the write, so a write that throws leaves the document
            // dirty.
            _IsDirty = false;
            this.StatusInfo = "Saved XML to " + _FileName;
        }
        private string GetFileName()
        {
            // A Windows Forms dialog that offers a default name and asks before overwriting an
            // existing file.
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.Filter = "XML Files|*.xml|All Files|*.*";
            dialog.FileName = "XpathSample1.xml";
            dialog.OverwritePrompt = true;

            var result = dialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                return dialog.FileName;
            }
            else {
                // An empty string is the cancel signal that both save paths check for.
                return string.Empty;
            }
        }
        private bool GetOpenFileName()
        {
            // Shows an open-file dialog. On OK the choice becomes the current file, the dirty
            // flag is cleared and true is returned.
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "XML Files|*.xml|All Files|*.*";
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                _FileName = dialog.FileName;
                _IsDirty = false;
            }
            return result == System.Windows.Forms.DialogResult.OK;
        }
    }
}
