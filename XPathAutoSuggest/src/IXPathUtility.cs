using System.Collections.ObjectModel;
using XPathTool;

namespace XPathAutoSuggest
{
    /// <summary>
    /// Query suggestion and XML validation for the main view model.
    /// </summary>
    public interface IXPathUtility
    {
        ObservableCollection<QueryDescPair> GetXPathQueries(string allXml, string selectedText, int selectionStart);

        /// <summary>
        /// An empty string means the XML loaded; otherwise the parser's message.
        /// </summary>
        string ValidateXml(string xml);
    }
}
