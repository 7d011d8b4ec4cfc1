/*
 * View model for a window that edits XML text and runs XPath queries against it. The XML,
 * selection, query, results and status text are dependency properties for binding. The command
 * objects built in the constructor call back into the CanExecute and Execute methods here, while
 * file access and XPath generation or validation go to the two injected helpers. _FileName and
 * _IsDirty are shared by open, save, new and close: close checks the dirty flag, may save, and
 * only then raises CloseXmlForm. Suggest and evaluate both parse the whole FormattedXml again on
 * every call.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.IO;
using System.Windows.Input;
using XPathTool;

namespace XPathAutoSuggest
{
    /// <summary>
    /// Implements three interfaces so the command objects and helpers can reach one instance.
    /// ShowMessageBoxes lets a caller turn off most message boxes.
    /// </summary>
    public class ModelView_MainWindow : DependencyObject, IMainModelView, IXPathToolVm, IFileIoCommands
    {
        #region Events

        // this event notifies the subscribing code that the form needs to close
        public event CloseXmlFormEventHandler CloseXmlForm;

        #endregion

        #region Dependency Property Definitions

        /// <summary>
        /// Registered with a change callback, so a change from any source, including a binding,
        /// marks the document dirty. The default is an empty string.
        /// </summary>
        public static DependencyProperty FormattedXmlProperty =
            DependencyProperty.Register("FormattedXml", typeof(string), typeof(ModelView_MainWindow), new UIPropertyMetadata("", OnFormattedXmlChanged));

        /// <summary>
        /// Shows save errors, validation messages, format errors, load messages and suggestion
        /// counts. Several methods assign an empty string to clear it.
        /// </summary>
        public static readonly DependencyProperty StatusInfoProperty =
           DependencyProperty.Register("StatusInfo", typeof(string), typeof(ModelView_MainWindow),
            new UIPropertyMetadata(""));

        /// <summary>
        /// The view writes this. SuggestExecute passes it to GetXPathQueries together with
        /// SelectedXml and FormattedXml.
        /// </summary>
        public static readonly DependencyProperty SelectionStartProperty =
            DependencyProperty.Register("SelectionStart", typeof(int), typeof(ModelView_MainWindow), new UIPropertyMetadata(0));

        /// <summary>
        /// Only EvaluateExecute writes this: a hit summary, "No hits", or an exception message.
        /// </summary>
        public static DependencyProperty XPathResultsProperty =
            DependencyProperty.Register("XPathResults", typeof(string), typeof(ModelView_MainWindow), new UIPropertyMetadata(""));

        public static DependencyProperty SelectedXmlProperty =
           DependencyProperty.Register("SelectedXml", typeof(string), typeof(ModelView_MainWindow), new UIPropertyMetadata(""));

        public static readonly DependencyProperty XPathQueryProperty =
           DependencyProperty.Register("XPathQuery", typeof(string), typeof(ModelView_MainWindow),
            new UIPropertyMetadata(""));

        #endregion

        #region Private Data

        /// <summary>
        /// Each command object is given this view model, and its CanExecute and Execute route back
        /// to the matching methods below.
        /// </summary>
        ICommand _EvaluateCommand;
        ICommand _SuggestCommand;
        ICommand _SaveCommand;
        ICommand _NewCommand;
        ICommand _OpenCommand;
        ICommand _CloseCommand;
        ICommand _FormatCommand;
        ICommand _ShowLinksCommand;
        ICommand _AboutCommand;
        /// <summary>
        /// Typed as the concrete SaveAsCommand rather than ICommand, matching the type of its
        /// public property.
        /// </summary>
        SaveAsCommand _SaveAsCommand;
        ICommand _ValidateXmlCommand;
        private IXPathUtility _XPathUtility;
        /// <summary>
        /// An empty value means no file is attached yet, so Save asks for a name first.
        /// </summary>
        string _FileName = string.Empty;
        /// <summary>
        /// Passed by ref to SaveToFile, which can clear it. CloseCommandExecute reads it after a
        /// save to decide whether the window may close.
        /// </summary>
        bool _IsDirty = false;
        private IFileIoHelper _FileIOHelper;
        /// <summary>
        /// Gates the message boxes in Open, Suggest and Validate. Those methods still set
        /// StatusInfo where they do so when boxes are shown.
        /// </summary>
        private bool _ShowMessageBoxes;
        /// <summary>
        /// The same instance is returned for the object's lifetime and is changed in place, so a
        /// bound list sees its CollectionChanged events.
        /// </summary>
        private ObservableCollection<QueryDescPair> _QuerySuggestions;
        #endregion

        #region CTOR

        /// <summary>
        /// Sets FormattedXml first, which marks the document dirty. The flag is reset further down,
        /// after the commands and the collection are created.
        /// </summary>
        public ModelView_MainWindow(IXPathUtility xPathHelper, IFileIoHelper fileIoHelper)
        {
            // Looks up the sample XML by key in the executing assembly's resources under the base
            // name given here.
            System.Resources.ResourceManager r = new System.Resources.ResourceManager("XPathTool.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
            this.FormattedXml = r.GetString("sampleXml");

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
            _ValidateXmlCommand = new ValidateXmlCommand(this);
            _QuerySuggestions = new ObservableCollection<QueryDescPair>();
            // Undoes the dirty mark from the sample text. Without this reset, closing a fresh
            // window would prompt to save the sample.
            _IsDirty = false;
            _ShowMessageBoxes = true;
            _XPathUtility = xPathHelper;
            _FileIOHelper = fileIoHelper;

        }

        #endregion CTOR

        #region All Command Properties

              /// <summary>
              /// The command properties are read-only and return the instances created in the
              /// constructor.
              /// </summary>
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

       public ICommand ValidateXmlCommand
       {
           get { return _ValidateXmlCommand; }
       }

        #endregion

        #region All Dependency Properies

        public string FormattedXml
        {
            get
            {
                return (string)GetValue(FormattedXmlProperty);
            }
            set
            {
                SetValue(FormattedXmlProperty, value );
                   // The setter marks the document dirty even when the value is unchanged, a case
                   // where the change callback does not fire.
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
        /// a place where the model can set the info text on the status bar
        /// </summary>
        public string StatusInfo
        {
            get { return (string)GetValue(StatusInfoProperty); }
            set { SetValue(StatusInfoProperty, value); }
        }

        /// <summary>
        /// a place where the view can tell the model the offset in the text where 
        /// the selection started, so we can find the xpaths that work for 
        /// that element
        /// </summary>
        public int SelectionStart
        {
            get { return (int)GetValue(SelectionStartProperty); }
            set { SetValue(SelectionStartProperty, value); }
        }

        /// <summary>
        /// a place to put the results after you evaluate
        /// </summary>
        public string XPathResults
        {
            get { return (string)GetValue(XPathResultsProperty); }
            set { SetValue(XPathResultsProperty, value); }
        }

        /// <summary>
        /// get/set the selected xml 
        /// view sets this every time the user selects a block of xml
        /// </summary>
        public string SelectedXml
        {
            get
            {
                return (string)GetValue(SelectedXmlProperty);
            }
            set
            {
                SetValue(SelectedXmlProperty, value);
                // Any new selection, even the same text, drops the old suggestions, because they
                // belonged to the previous selection.
                _QuerySuggestions.Clear();
            }
        }

        /// <summary>
        /// view sets this when it wants to evaluate something
        /// model sets this when it wants to give you a suggenstion
        /// </summary>
        public string XPathQuery
        {
            get
            {
                return (string)GetValue(XPathQueryProperty);
            }
            set { SetValue(XPathQueryProperty, value); }
        }

        public ObservableCollection<QueryDescPair> QuerySuggestions
        {
           get { return _QuerySuggestions; }         
        }

        #endregion All Properties

        #region Old Command code (now it goes to the Executes

        #region Query Suggest Methods
        /// <summary>
        /// The command objects call these CanExecute methods. Save needs some text to write.
        /// </summary>
        public bool SaveCommandCanExecute()
        {
            return !string.IsNullOrEmpty(this.FormattedXml);
        }

        public bool NewCanExecute()
        {
            return true;
        }

        public bool OpenCommandCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Suggestions need a selected block of XML to search for.
        /// </summary>
        public bool SuggestCanExecute()
        {
            return !string.IsNullOrEmpty(this.SelectedXml);
        }

        public bool FormatCommandCanExecute()
        {
            return !string.IsNullOrEmpty(this.FormattedXml);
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

        /// <summary>
        /// True when the text has at least one character.
        /// </summary>
        public bool SaveAsCommandCanExecute()
        {
            return this.FormattedXml.Length > 0;
        }

        /// <summary>
        /// Enabled when suggestions exist or a query is typed. For example, an empty query with 3
        /// suggestions gives true.
        /// </summary>
        public bool EvaluateCommandCanExecute()
        {
            return ((this.QuerySuggestions.Count > 0) || !string.IsNullOrEmpty(this.XPathQuery));
        }

        public bool ValidateXmlCommandCanExecute()
        {
           return this.FormattedXml.Length > 0;
        }

        /// <summary>
        /// Reuses _FileName when set. If the dialog returns nothing, nothing is saved and _IsDirty
        /// stays as it was, and CloseCommandExecute depends on that. ErrorText starts empty, so a
        /// save that reports no error clears the status bar.
        /// </summary>
        public void SaveCommandExecute()
        {
            if (string.IsNullOrEmpty(this._FileName))
            {
                this._FileName = _FileIOHelper.GetSaveFileName();
            }

            if (!string.IsNullOrEmpty(this._FileName))
            {
                string ErrorText = string.Empty;
                _FileIOHelper.SaveToFile(this.FormattedXml, this._FileName, ref this._IsDirty, ref ErrorText);
                this.StatusInfo = ErrorText;
            }
        }

        /// <summary>
        /// Always asks for a name and stores the result even when it is empty. After a cancelled
        /// Save As, the next Save prompts again.
        /// </summary>
        public void SaveAsCommandExecute()
        {
            this._FileName = _FileIOHelper.GetSaveFileName();
            if (!string.IsNullOrEmpty(this._FileName))
            {
                string ErrorText = string.Empty;
                _FileIOHelper.SaveToFile(this.FormattedXml, this._FileName, ref this._IsDirty, ref ErrorText);
                this.StatusInfo = ErrorText;
            }
        }

        public void OpenCommandExecute()
        {
            String message;
            // A cancelled dialog gives no name; the current file and text stay.
            string fileName = this._FileIOHelper.GetOpenFileName();
            if (string.IsNullOrEmpty(fileName))
                return;
            this._FileName = fileName;
            // The file is read and then validated, but failed validation does not stop the load.
            // Malformed XML still goes into the editor along with its error message.
            string NewXml = _FileIOHelper.ReadFile(this._FileName);
            message = this._XPathUtility.ValidateXml(NewXml);

            if (string.IsNullOrEmpty(message))
            {
                this.StatusInfo = "Loaded file '" + this._FileName + "'";
            }
            else
            {
                this.StatusInfo = message;
                if (this._ShowMessageBoxes)
                    MessageBox.Show("Your file is not well-formatted XML, the error message is\r\n\r\n" + message, "Bad XML",MessageBoxButton.OK,MessageBoxImage.Hand );
            }
            // Assigning the text marks the document dirty, so the next line resets the flag: a
            // freshly loaded file counts as unchanged.
            this.FormattedXml = NewXml;
            this._IsDirty = false;
        }

        /// <summary>
        /// Clears the file name and the text. The flag is reset after the setter marks it dirty, so
        /// an empty new document closes without a prompt.
        /// </summary>
        public void NewExecute()
        {
            this._FileName = string.Empty;
            this.FormattedXml = string.Empty;
            this._IsDirty = false;
        }

        public void EvaluateExecute()
        {
            EvaluateExecute(this.XPathQuery);
        }

        /// <summary>
        /// The suggestions and the query are cleared before parsing, so a parse failure leaves both
        /// empty. The XmlDocument load only checks that the text is well formed before the helper
        /// is called. Exceptions other than XmlException are not caught here.
        /// </summary>
        public void SuggestExecute()
        {
            this._QuerySuggestions.Clear();
            this.XPathQuery = string.Empty;
                XmlDocument MyDoc = new XmlDocument();
                StringReader sr = new StringReader(this.FormattedXml);
            try
            {
                MyDoc.Load(sr); // will raise exception if this xml is bad.

                ObservableCollection<QueryDescPair> results = _XPathUtility.GetXPathQueries(this.FormattedXml, this.SelectedXml, this.SelectionStart);
                foreach (QueryDescPair m in results)
                {
                    this._QuerySuggestions.Add(m);
                }
                // For example, 3 results for a selection "book" at offset 120 gives "Generated 3
                // queries to find 'book' at position 120".
                this.StatusInfo = string.Format("Generated {0} queries to find '{1}' at position {2}", this._QuerySuggestions.Count, this.SelectedXml, this.SelectionStart);
            }
            catch (System.Xml.XmlException xe)
            {
                // With message boxes off, a parse error leaves StatusInfo unchanged and shows
                // nothing.
                if (this._ShowMessageBoxes)
                    MessageBox.Show("Error parsing your XML: \r\n" +
                        "Line:     " + xe.LineNumber + "\r\n" +
                        "Position: " + xe.LinePosition + "\r\n" +
                        "Message:  " + xe.Message, "Invalid XML", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public void FormatCommandExecute()
        {
            try
            {
                // XElement.Parse needs a single root element. The old layout's whitespace is
                // dropped, so the text is indented anew. On failure the text is left as it was and
                // the parser message goes to the status bar. On success the setter marks the
                // document dirty.
                this.FormattedXml = System.Xml.Linq.XElement.Parse(this.FormattedXml, System.Xml.Linq.LoadOptions.None).ToString();
                // Clears any error left by an earlier failed format.
                this.StatusInfo = string.Empty;
            }
            catch (Exception ex)
            {
                this.StatusInfo = ex.Message;
            }
        }

        /// <summary>
        /// StatusInfo is set whether or not boxes are shown. An empty message clears the status bar
        /// after a successful check.
        /// </summary>
        public void ValidateXmlCommandExecute()
        {
            string ErrorMessage = this._XPathUtility.ValidateXml(this.FormattedXml);
            if (this._ShowMessageBoxes)
            {
                if (string.IsNullOrEmpty(ErrorMessage))
                {
                    MessageBox.Show("No problems found", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show("Problems found: \r\n" + ErrorMessage, "Some Issues Found", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            this.StatusInfo = ErrorMessage;
        }

        public void ShowLinksCommandExecute()
        {
            // Shown modally, so this call returns only after the dialog closes.
            HelpLinks m = new HelpLinks();
            m.ShowDialog();
        }
        #endregion

        #region Executes
        /// <summary>
        /// Parses FormattedXml again on each call and runs the query against the document root. A
        /// bad XPath expression throws a non-XmlException, so the general catch puts its message
        /// into the results.
        /// </summary>
        public void EvaluateExecute(string inXpathQuery)
        {
            XmlDocument MyDoc = new XmlDocument();
            StringReader sr = new StringReader(this.FormattedXml);

            try
            {
                MyDoc.Load(sr);
                XmlNodeList TargetNodes = MyDoc.SelectNodes(inXpathQuery);

                if ((TargetNodes == null) || TargetNodes.Count == 0)
                {
                    this.XPathResults = "No hits";
                }
                else
                {
                    // Only the first node's InnerText is shown. For 4 matches the result is
                    // "<first node's text> (4 total hits)", and for 1 match it is the bare text.
                    if (TargetNodes.Count == 1)
                        this.XPathResults = TargetNodes[0].InnerText;
                    else
                        this.XPathResults = TargetNodes[0].InnerText + " (" + TargetNodes.Count + " total hits)";
                }
            }
            catch (System.Xml.XmlException xe)
            {
                // The parser's line and position go only to the console, while the message goes to
                // the results box.
                this.XPathResults = xe.Message;
                System.Console.WriteLine(xe.LineNumber);
                System.Console.WriteLine(xe.LinePosition);
            }
            catch (Exception ex)
            {
                this.XPathResults = ex.Message;
            }
            // The query is written last, so the query box shows the expression that produced the
            // results, including when this is called with a suggestion rather than the typed
            // query.
            this.XPathQuery = inXpathQuery;  // cause an event
        }

        public void CloseCommandExecute()
        {
            if (this._IsDirty)
            {
                // Cancel aborts the close. Yes runs Save and closes only if the document was saved,
                // so a save dialog that returned no name keeps the window open. No closes without
                // saving. This prompt does not consult ShowMessageBoxes.
                MessageBoxResult mes = MessageBox.Show("Changes will be lost, do you want to save them now?", "Click Yes to Save", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (mes == MessageBoxResult.Cancel)
                    return;
                    
                if (mes == MessageBoxResult.Yes)
                {
                    // SaveCommandExecute clears _IsDirty only when the file is written, so a dirty
                    // flag here means the save did not happen.
                    this.SaveCommandExecute();
                    if (this._IsDirty)
                        return;
                }
            }

            // The event is raised only when something is subscribed. Without a subscriber, closing
            // does nothing beyond the save prompt.
            if (this.CloseXmlForm != null)
            {
                CloseXmlForm(this, EventArgs.Empty);
            }
        }

        public void AboutCommandExecute()
        {
            // Shown modally, like the links dialog.
            AboutForm AF = new AboutForm();
            AF.ShowDialog();
        }

        #endregion Run It!
        #endregion

        #region IFileIoCommands Members

        /// <summary>
        /// Exposes the same field Save uses, so setting it changes where Save writes and skips the
        /// name prompt.
        /// </summary>
        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }

        #endregion

        #region IXPathToolVm Members

        /// <summary>
        /// Lets a caller turn off the message boxes in Open, Suggest and Validate. The close prompt
        /// is shown regardless.
        /// </summary>
        public bool ShowMessageBoxes
        {
            get
            {
                return _ShowMessageBoxes;
            }
            set
            {
                _ShowMessageBoxes = value;
            }
        }

        #endregion
    }
}
