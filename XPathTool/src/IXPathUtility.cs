/*
 * Declares the text-scanning operations that turn a position in raw XML text into XPath queries.
 * They build suggested queries for a selection, find the element path at a caret, read tag names,
 * values and nodes, and count matches.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace XPathTool
{
    public interface IXPathUtility
    {
        ObservableCollection<QueryDescPair> GetXPathQueries(string allXml, string selectedText, int selectionStart);
        string GetNodePath(string allXml, string selectedText, int selectionStart, out string tagName, out int ordinal,
                           out string nodeVal);

        /// <summary>
        /// This overload differs from the one above only in returning an indexed path string
        /// instead of an ordinal, so the type of the out argument picks it.
        /// </summary>
        string GetNodePath(string allXml, string selectedText, int selectionStart, out string tagName,
                           out string indexedPath, out string nodeVal);

        void RemoveMoreSpecificPaths(Dictionary<string, int> nodePathCounts, Stack<XmlHelperNode> tagStack);

        string GetTagName(string allXml, int selPos, int p, int nodeStart);
        string GetNodeVal(string allXml, int selectionStart);
        void GetNode(string allXml, out XmlHelperNode aNode, ref int p, ref int tagStart);
        int GetPeerCount(string allXml, string path);
    }   
}
