using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions ;

using System.Windows;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using XPathTool;

namespace XPathAutoSuggest
{
    public class XmlHelper : IXPathUtility
    {
        /// <summary>
        /// Builds suggested queries for the selection; returns an empty list when no element path
        /// is found.
        /// </summary>
        public ObservableCollection<QueryDescPair>  GetXPathQueries(string allXml, string selectedText, int selectionStart)
        {
            ObservableCollection<QueryDescPair>  queryDescList = new ObservableCollection<QueryDescPair> () ;

            string attrName;
            string nodeVal, pathPos;
            string simpleNodePath = GetNodePath(allXml, selectedText, selectionStart, out attrName, out pathPos, out nodeVal);

            // A non-empty attribute name means the selection is an attribute value, e.g.
            // /ratings/movie[@id='110'].
            if (!string.IsNullOrEmpty(attrName))
            {
                // select using that attribute name/value
                //     /ratings/movie[@id='110']
                string filterNode = simpleNodePath + "[@" + attrName + "='" + selectedText + "']";
                queryDescList.Add(new QueryDescPair() { Query = filterNode, Description = "Fetch node by attribute value" });
            }
            else if(!String.IsNullOrEmpty(simpleNodePath))
            {
                queryDescList.Add(new QueryDescPair() { Query = simpleNodePath, Description = ""}) ;

                string nodeQuery = simpleNodePath;

                // the name of the node to be filtered (Last node in the path)
                int lastSepPos = simpleNodePath.LastIndexOf("/");
                // unique node values ...
                if (!String.IsNullOrEmpty(pathPos))
                {
                    queryDescList.Add(new QueryDescPair() { Query = pathPos, Description = "Seek elements using positions" });
                }

                #region regex for [a][a][a]
                // Captures each bracketed index in the positional path, e.g. "/a[1]/b[3]" yields 1
                // and 3; int.Parse assumes digits only.
                string sPattern = @"\[         #bracket character
                                    (           #start a capture group
                                    [^\]+]      #anything but ]
                                    )     		#close capture group
                                    \]          #close bracket character";

                Regex peerMatch = new Regex(sPattern, RegexOptions.IgnorePatternWhitespace | RegexOptions.Multiline);
                Match m2 = peerMatch.Match(pathPos);

                int leadingCount = 0; 
                while(m2.Success )
                {
                    int nCount = int.Parse(m2.Groups[1].Value);
                    if (nCount > 1)
                        leadingCount++;
                    m2 = m2.NextMatch();
                }

                #endregion

                if (selectedText == nodeVal)
                {
                    // Moves the last step into a value filter on its parent, e.g. /a/b with value
                    // x gives /a[b="x"]/b.
                    nodeQuery = simpleNodePath.Substring(0, lastSepPos) + "[" + simpleNodePath.Substring(lastSepPos + 1) + "=\"" + nodeVal + "\"]/" + simpleNodePath.Substring(lastSepPos + 1);
                    queryDescList.Add(new QueryDescPair() { Query = nodeQuery, Description = "Select the node having value " + nodeVal });

                    double result;
                    if (double.TryParse(nodeVal, out result))
                    {
                        // Numeric lower bound, e.g. /a/b with 5 gives /a[b>=5]/b.
                        nodeQuery = simpleNodePath.Substring(0, lastSepPos) + "[" + simpleNodePath.Substring(lastSepPos + 1) + ">=" + selectedText + "]" + simpleNodePath.Substring(lastSepPos);
                        queryDescList.Add(new QueryDescPair() { Query = nodeQuery, Description = "Select where numeric value greater than or equal" });
                    }
                }
                else
                {
                    // XPath substring is 1-based, hence +1; if the selection is not in nodeVal,
                    // IndexOf gives -1 and the position becomes 0.
                    int relativePos = nodeVal.IndexOf(selectedText) + 1;
                    string substringQuery = simpleNodePath + "[substring(., " + relativePos + ", " + selectedText.Length + ")='" + selectedText + "']";
                    queryDescList.Add(new QueryDescPair() { Query = substringQuery, Description = "Select node on partial match" });
                }
             }

            return queryDescList;
        }

        /// <summary>
        /// Scans tags from the start of the text up to the selection, keeping the open-element
        /// stack and per-path counts to build both a plain and an indexed path.
        /// </summary>
        public string GetNodePath(string allXml, string selectedText, int selectionStart, out string tagName, out string indexedPath, out string nodeVal)
        {
            nodeVal = string.Empty;

            Dictionary<string, int> nodePathCounts = new Dictionary<string, int>();
            int p = 0;
            Stack<XmlHelperNode> tagStack = new Stack<XmlHelperNode>();

            XmlHelperNode aNode = null;
            int tagStart = 0;
            while (p < selectionStart)
            {
                GetNode(allXml, out aNode, ref p, ref tagStart);

                // Stops at a closing tag that ends past the selected text, so the element that
                // holds the selection stays on the stack.
                if (aNode.NodeType == XmlHelperNodeType.ClosingTag && p > selectionStart + selectedText.Length)
                    break;

                if (aNode.NodeType == XmlHelperNodeType.ClosingTag)
                {
                    // Drops the counts below the closed element before popping, so the children of
                    // its next sibling of the same name count from one.
                    RemoveMoreSpecificPaths(nodePathCounts, tagStack);
                    tagStack.Pop();
                }
                else if (aNode.NodeType == XmlHelperNodeType.NormalWithClosingTag || aNode.NodeType == XmlHelperNodeType.NormalNoClosingTag)
                {
                    tagStack.Push(aNode);
                    // Joins the stack root-first, e.g. "/ratings/movie".
                    string curPath = tagStack.Reverse().Aggregate("", (s1, s2) => s1 + @"/" + s2.NodeName);
                    if (nodePathCounts.ContainsKey(curPath))
                        nodePathCounts[curPath] += 1;
                    else
                        nodePathCounts.Add(curPath, 1);
                    // A self-closing sibling counts too, but no closing tag will pop it.
                    if (aNode.NodeType == XmlHelperNodeType.NormalNoClosingTag)
                        tagStack.Pop();
                }
            }
            // Nothing was read before a selection at the start, or the selection lies inside a
            // comment, instruction or CDATA section; text right after one is read below.
            if (aNode == null || (p > selectionStart && (aNode.NodeType == XmlHelperNodeType.Comment || aNode.NodeType == XmlHelperNodeType.Question || aNode.NodeType == XmlHelperNodeType.XmlData)))
            {
                tagName = string.Empty;
            }
            else
            {
                tagName = GetTagName(allXml, selectionStart, p, tagStart);

                // not an attribute, implies a node value
                if (string.IsNullOrEmpty(tagName))
                {
                    nodeVal = GetNodeVal(allXml, selectionStart);
                }
                // A self-closing tag is never pushed above, yet the selected attribute is its own.
                else if (aNode.NodeType == XmlHelperNodeType.NormalNoClosingTag)
                {
                    tagStack.Push(aNode);
                }
            }

            // by this time the min path required to extract the text is in the tag stack
            RemoveMoreSpecificPaths(nodePathCounts, tagStack) ;

            string simpleNodePath = tagStack.Reverse().Aggregate("", (s1, s2) => s1 + @"/" + s2.NodeName);
            // Only the counts of the selection's ancestors and its own element are steps; ordering
            // them by length yields root-to-leaf steps, e.g. "/ratings[1]/movie[2]".
            indexedPath = nodePathCounts.Where(kvp => (simpleNodePath + "/").StartsWith(kvp.Key + "/"))
                                        .OrderBy(kvp => kvp.Key.Length)
                                        .Aggregate("", (s1, s2) => s1 + @"/" + LastNode(s2.Key) + "[" + s2.Value.ToString() + "]");

            return simpleNodePath ;
        }

        /// <summary>
        /// Drops the counts of the paths below the current path, so only the current path and its
        /// ancestors keep their positions.
        /// </summary>
        public void RemoveMoreSpecificPaths(Dictionary<string, int> nodePathCounts, Stack<XmlHelperNode> tagStack)
        {
            // remove the path traverse nodes that lead upto this node
            string curPath = tagStack.Reverse().Aggregate("", (s1, s2) => s1 + @"/" + s2.NodeName);
            if(string.IsNullOrEmpty(curPath))
                return ;

            if (nodePathCounts.ContainsKey(curPath))
            {
                string[] removeNodes = nodePathCounts.Where( n => n.Key.StartsWith(curPath + "/") ). Select(n => n.Key) .ToArray();
                foreach (var aNode in removeNodes)
                    if (nodePathCounts.ContainsKey(aNode))
                        nodePathCounts.Remove(aNode);
            }
        }


        private static string LastNode(string aNode)
        {
            int p = aNode.LastIndexOf('/');

            return p >= 0 ? aNode.Substring(p + 1) : aNode;
        }

        /// <summary>
        /// Returns the attribute name when the selection lies inside the tag; assumes the value
        /// starts two characters after the name, as in name="value".
        /// </summary>
        public string GetTagName(string allXml, int selPos, int p, int nodeStart )
        {
            string tagName;

            if (nodeStart < selPos && selPos < p)
            {
                // Steps back over the `="` before the value to reach the name's end.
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

        /// <summary>
        /// Return the element/ attribute or comment name
        /// </summary>
        /// <param name="allXml"></param>
        /// <param name="selectionStart"></param>
        /// <returns></returns>
        public string GetNodeVal(string allXml, int selectionStart)
        {
            // Node text spans from the previous '>' to the next '<'.
            int eNext = allXml.IndexOf("<", selectionStart + 1);
            int sPrev = allXml.Substring(0, selectionStart).LastIndexOf(">", selectionStart);

            string nodeValue = allXml.Substring(sPrev + 1, eNext - sPrev - 1);

            return nodeValue;
        }

    

        /// <summary>
        /// Get full tag if start and ends are found
        /// Left angle bracket to right angle bracket tags
        /// For now doesnot work with attribute values with angle brackers 
        /// </summary>
        /// <param name="allXml"></param>
        /// <param name="aNode"></param>
        /// <param name="p"></param>
        /// <param name="tagStart"></param>
        public void GetNode(string allXml, out XmlHelperNode aNode, ref int p, ref int tagStart)
        {
            // Reads the next tag from p; CDATA ends at "]]>", other tags at the first '>', so a
            // '>' inside an attribute value cuts the tag short.
            p = allXml.IndexOf("<", p);
            int end = p + 1;
            if (allXml.Substring(p, Math.Min(9, allXml.Length - p)) == "<![CDATA[")
            {
                end = allXml.IndexOf("]]>", p) + 2;
            }
            else
            {
                end = allXml.IndexOf(">", p);
            }
            tagStart = p;
            aNode = new XmlHelperNode(allXml.Substring(p, end - p + 1));
            p = end + 1;
        }

      
        public int GetPeerCount(string allXml, string path)
        {
            XmlDocument doc = new XmlDocument();
            // No resolver, so external DTDs and entities are not fetched while loading.
            doc.XmlResolver = null;
            using (StringReader sr = new StringReader(allXml))
            {
                doc.Load(sr);
                return doc.SelectNodes(path).Count ;
            }
        }

        /// <summary>
        /// Check validity of the xml doc 
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public string ValidateXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            StringReader xreader = new StringReader(xml);
            try
            {
                doc.Load(xreader) ;
            }
            catch (Exception ex)
            {
                // Returns the parser message on failure; an empty string means the XML loaded.
                return ex.Message;
            }

            return string.Empty ;
        }
    }
}
