#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

#endregion

namespace XPathTool
{
    #region

    public enum XmlHelperNodeType
    {
        ClosingTag = 0,
        NormalWithClosingTag = 1,
        NormalNoClosingTag = 2,
        XmlData = 3,
        Comment = 4,
        Question = 5
    }

    #endregion

    /// <summary>
    /// Locates the selection by scanning the raw text for '&lt;' and '&gt;' rather than parsing it,
    /// so the positions it works with are character offsets into allXml.
    /// </summary>
    public class XmlHelper : IXPathUtility
    {
        #region public members

        #region public methods

        /// <summary>
        /// Builds the suggested queries for a selection. An attribute value gives one query;
        /// element text gives several; otherwise the list comes back empty.
        /// </summary>
        public ObservableCollection<QueryDescPair> GetXPathQueries(string allXml, string selectedText,
                                                                    int selectionStart)
        {
            var rv = new ObservableCollection<QueryDescPair>();
            string attName, nodeVal, indexedPath;
            string simpleNodePath = GetNodePath(allXml, selectedText, selectionStart, out attName, out indexedPath, out nodeVal);

            // translate the simpleNodePath to a new result string.
            string nodeQuery;
            int parentSlash;
            // handle a case with concurrent and matching attr and val
            if (!string.IsNullOrEmpty(attName))
            {
                // The value is inserted as is, so a value that contains a single quote gives a
                // broken query.
                nodeQuery = simpleNodePath + "[@" + attName + "='" + selectedText + "']";
                rv.Add(new QueryDescPair { Query = nodeQuery, Description = "Fetch node by attribute value" });
            }
            else if (!string.IsNullOrEmpty(simpleNodePath))
            {
                rv.Add(new QueryDescPair { Query = simpleNodePath, Description = "" });

                // build a path based on index of selected, and other paths that will be append to it for the description that will
                // go to the Clipboard

                nodeQuery = simpleNodePath;
                parentSlash = simpleNodePath.LastIndexOf("/");

                if (!string.IsNullOrEmpty(indexedPath))
                {
                    rv.Add(new QueryDescPair { Query = indexedPath, Description = "Seek elements using positions" });
                }

                // determine if it is unique
                string pattern =
                    @"\[         #bracket character
                                    (           #start a capture group
                                    [^\]+]      #anything but ]
                                    )     		#close capture group
                                    \]          #close bracket character";

                var regex = new Regex(pattern, RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);

                // Match the regular expression pattern against the text.
                Match match = regex.Match(indexedPath);
                int multiCount = 0;
                while (match.Success)
                {
                    // The capture group excludes ']' and '+' only, so a bracket that holds
                    // anything other than an integer makes int.Parse throw.
                    int indexVal = int.Parse(match.Groups[1].Value);
                    if (indexVal > 1)
                        multiCount++;

                    match = match.NextMatch();
                }

                if (selectedText == nodeVal)
                {
                    // Turns "/a/b" into "/a[b="value"]/b", filtering the parent by the child's
                    // text and then stepping back down to the child. Used only when the selection
                    // is the whole text of the node.
                    string mostIdentifyingPath = nodeQuery.Substring(0, parentSlash) + "[" +
                                                 nodeQuery.Substring(parentSlash + 1) + "=" + "\"" + nodeVal +
                                                 "\"" +
                                                 "]/" + nodeQuery.Substring(parentSlash + 1);
                    rv.Add(new QueryDescPair { Query = mostIdentifyingPath, Description = "Select the node having value " + nodeVal });

                    double d;
                    if (Double.TryParse(nodeVal, out d))
                    {
                        string alternativePath = nodeQuery.Substring(0, parentSlash) + "[" +
                                                 nodeQuery.Substring(parentSlash + 1) + ">=" + selectedText +
                                                 "]" + nodeQuery.Substring(parentSlash);
                        // The step after the predicate comes from Substring(parentSlash), which
                        // keeps the leading slash, so it reads ".../name[name>=value]/name".
                        rv.Add(new QueryDescPair
                                   {
                                       Query = alternativePath,
                                       Description = "Select where numeric value greater than or equal"
                                   });
                    }
                }
                else
                {
                    // IndexOf is zero-based and XPath substring() is one-based, hence the +1;
                    // selecting "bc" in "abc" gives substring(., 2, 2).
                    int valStart = nodeVal.IndexOf(selectedText) + 1;
                    string containMatch = nodeQuery + "[substring(., " + valStart + ", " + selectedText.Length +
                                          ")=" + "'" + selectedText + "'" + "]";
                    rv.Add(new QueryDescPair { Query = containMatch, Description = "Select node on partial match" });
                }
            }

            return rv;
        }

        public string GetNodePath(string allXml, string selectedText, int selectionStart, out string tagName,
                                  out int ordinal, out string nodeVal)
        {
            var nodePathCounts = new Dictionary<string, int>();
            nodeVal = string.Empty;
            int p = 0;
            var tagStack = new Stack<XmlHelperNode>();
            XmlHelperNode aNode;
            int nodeStart = 0;
            while (p < selectionStart)
            {
                GetNode(allXml, out aNode, ref p, ref nodeStart);
                // Stops at a closing tag that ends past the selection, so the element that holds
                // the selection stays on the stack.
                if (aNode.NodeType == XmlHelperNodeType.ClosingTag && p > selectionStart + selectedText.Length)
                    break;

                switch (aNode.NodeType)
                {
                    case XmlHelperNodeType.ClosingTag:
                    {
                        // In this overload a count is taken only when an element closes, so
                        // ordinal is the number of same-path elements already closed before the
                        // selection, 0 when there are none.
                        string childPath = tagStack.Reverse().Aggregate("", (s1, s2) => s1 + "/" + s2.NodeName);
                        if (nodePathCounts.ContainsKey(childPath))
                            nodePathCounts[childPath] += 1;
                        else
                        {
                            nodePathCounts.Add(childPath, 1);
                        }

                        tagStack.Pop();
                        break;
                    }
                    case XmlHelperNodeType.NormalWithClosingTag:
                    {
                        tagStack.Push(aNode);
                        break;
                    }
                }
            }

            tagName = GetTagName(allXml, selectionStart, p, nodeStart);
            if (string.IsNullOrEmpty(tagName))
            {
                nodeVal = GetNodeVal(allXml, selectionStart);
            }

            string rv = tagStack.Reverse().Aggregate("", (s1, s2) => s1 + "/" + s2.NodeName);
            if (nodePathCounts.ContainsKey(rv))
                ordinal = nodePathCounts[rv];
            else
                ordinal = 0;
            return rv;
        }

        public string GetNodePath(string allXml, string selectedText, int selectionStart, out string tagName,
                                  out string indexedPath, out string nodeVal)
        {
            nodeVal = string.Empty;
            var nodePathCounts = new Dictionary<string, int>();
            int p = 0;
            var tagStack = new Stack<XmlHelperNode>();
            XmlHelperNode aNode = null;
            int tagStart = 0;
            while (p < selectionStart)
            {
                GetNode(allXml, out aNode, ref p, ref tagStart);
                if (aNode.NodeType == XmlHelperNodeType.ClosingTag && p > selectionStart + selectedText.Length)
                    break;

                switch (aNode.NodeType)
                {
                    case XmlHelperNodeType.ClosingTag:
                    {
                        // Runs before Pop, while the closing element is still on the stack, so the
                        // counts below it are dropped and its own count survives for later
                        // siblings.
                        RemoveMoreSpecificPaths(nodePathCounts, tagStack);

                        tagStack.Pop();
                        break;
                    }
                    case XmlHelperNodeType.NormalWithClosingTag:
                    case XmlHelperNodeType.NormalNoClosingTag:
                    {
                        tagStack.Push(aNode);
                        // Counts are taken when an element opens, so the element holding the
                        // selection already counts itself and its position is one-based.
                        string childPath = tagStack.Reverse().Aggregate("", (s1, s2) => s1 + "/" + s2.NodeName);
                        if (nodePathCounts.ContainsKey(childPath))
                            nodePathCounts[childPath] += 1;
                        else nodePathCounts.Add(childPath, 1);
                        // A self-closing sibling counts too, but no closing tag will pop it.
                        if (aNode.NodeType == XmlHelperNodeType.NormalNoClosingTag)
                            tagStack.Pop();
                        break;
                    }
                }
            }

            // Nothing was read before a selection at the start, or the selection lies inside a
            // comment, processing instruction or CDATA section, so it cannot be inside an
            // attribute; text right after one is read below.
            if (aNode == null || (p > selectionStart && (aNode.NodeType == XmlHelperNodeType.Comment || aNode.NodeType == XmlHelperNodeType.Question || aNode.NodeType == XmlHelperNodeType.XmlData)))
            {
                tagName = string.Empty;
            }
            else
            {
                tagName = GetTagName(allXml, selectionStart, p, tagStart);

                if (string.IsNullOrEmpty(tagName))
                {
                    nodeVal = GetNodeVal(allXml, selectionStart);
                }
                // A self-closing tag is never left on the stack above, yet the selected attribute
                // is its own.
                else if (aNode.NodeType == XmlHelperNodeType.NormalNoClosingTag)
                {
                    tagStack.Push(aNode);
                }
            }

            // Prunes once more against the final stack, dropping the counts below the selection.
            RemoveMoreSpecificPaths(nodePathCounts, tagStack);
            string rv = tagStack.Reverse().Aggregate("", (s1, s2) => s1 + "/" + s2.NodeName);
            // Only the counts of the selection's ancestors and its own element are steps, ordered
            // by length so each nests under the one before it: "/a" with count 1 and "/a/b" with
            // count 2 give "/a[1]/b[2]".
            indexedPath = nodePathCounts.Where(kvp => (rv + "/").StartsWith(kvp.Key + "/"))
                                        .OrderBy(kvp => kvp.Key.Length)
                                        .Aggregate("", (s1, s2) => s1 + "/" + LastNode(s2.Key) + "[" + s2.Value + "]");

            return rv;
        }

        /// <summary>
        /// When the current path is counted, removes every counted path below it, so only the
        /// current path and its ancestors keep their positions.
        /// </summary>
        public void RemoveMoreSpecificPaths(Dictionary<string, int> nodePathCounts, Stack<XmlHelperNode> tagStack)
        {
            string curPath = tagStack.Reverse().Aggregate("", (s1, s2) => s1 + "/" + s2.NodeName);
            if (!string.IsNullOrEmpty(curPath))
            {
                // remove every path below the current node
                if (nodePathCounts.ContainsKey(curPath))
                {
                    string[] maybeChildNodes =
                        nodePathCounts.Where(n => n.Key.StartsWith(curPath + "/"))
                            .Select(n => n.Key)
                            .ToArray();
                    foreach (string s in maybeChildNodes)
                        if (nodePathCounts.ContainsKey(s))
                            nodePathCounts.Remove(s);
                }
            }
        }

        #endregion

        #region private methods

        static string LastNode(string aNode)
        {
            int divPos = aNode.LastIndexOf('/');
            // Keeps the text after the last '/', for example "/a/b" gives "b".
            return divPos >= 0 ? aNode.Substring(divPos + 1) : aNode;
        }

        #endregion

        public string GetTagName(string allXml, int selPos, int p, int nodeStart)
        {
            string tagName;
            // The selection lies inside the last tag read, so it is read as an attribute value.
            // This assumes a quote and '=' come just before it, as in name="value"; the name is
            // the run of characters back to the previous space or tab.
            if (nodeStart < selPos && selPos < p)
            {
                // find the beginning of the tag name
                // suppose the whole node is lengthy, this uneficiency will have delayed response
                p = selPos - 2;
                do
                {
                    p--;
                } while (p >= nodeStart && allXml[p] != ' ' && allXml[p] != '\t');
                tagName = allXml.Substring(p + 1, selPos - p - 3);
            }
            else
            {
                tagName = string.Empty;
            }
            return tagName;
        }

        public string GetNodeVal(string allXml, int selectionStart)
        {
            // Takes the text between the last '>' before the selection and the next '<' after it;
            // a selection that is not inside element text gives a wrong range or throws.
            int rangeEnd = allXml.IndexOf("<", selectionStart + 1);
            int nodeStart = allXml.Substring(0, selectionStart).LastIndexOf(">", selectionStart);
            string nodeVal = allXml.Substring(nodeStart + 1, rangeEnd - nodeStart - 1);
            return nodeVal;
        }

        public void GetNode(string allXml, out XmlHelperNode aNode, ref int p, ref int tagStart)
        {
            // seek the node
            p = allXml.IndexOf("<", p);
            int rangeEnd = p + 1;
            // find the angle closing bracket
            // handle cdata explicitly 
            if (allXml.Substring(p, Math.Min(9, allXml.Length - p)) == "<![CDATA[")
            {
                // rangeEnd is the '>' of "]]>", as it is the '>' of any other tag.
                rangeEnd = allXml.IndexOf("]]>", p) + 2;
            }
            else
            {
                rangeEnd = allXml.IndexOf(">", p);
            }

            tagStart = p;
            aNode = new XmlHelperNode(allXml.Substring(p, rangeEnd - p + 1));
            // p moves to just past '>', so the next call starts searching after this node.
            p = rangeEnd + 1;
        }

        public int GetPeerCount(string allXml, string path)
        {
            var doc = new XmlDocument();
            using (var sr = new StringReader(allXml))
            {
                // Parses the whole text each call; malformed XML throws from Load and an invalid
                // path throws from SelectNodes.
                doc.Load(sr);
                return doc.SelectNodes(path).Count;
            }
        }

        #endregion        
    }
}
