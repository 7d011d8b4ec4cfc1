/*
 * Classifies the text of one tag, such as "<item id='1'>" or "<!-- note -->", into a node kind and
 * extracts a name from it by fixed offsets. The tests run in order, and the first match wins.
 */
using System;
using System.Text.RegularExpressions;

namespace XPathTool
{
  public class XmlHelperNode
  {
    #region fields
    private string _EntireTag;
    private string _NodeName;

    public XmlHelperNodeType NodeType { get; set; }

    public string EntireTag
    {
      get { return _EntireTag; }
      set { _EntireTag = value; }
    }
    public string NodeName
    {
      get { return _NodeName; }
      set { _NodeName = value; }
    }
    #endregion


    /// <summary>
    /// The whole text is kept in EntireTag; when no branch below matches, NodeType and NodeName
    /// keep their defaults.
    /// </summary>
    public XmlHelperNode(string newNodeText)
    {
      _EntireTag = newNodeText;
      int pos;

      if (newNodeText.StartsWith("<![CDATA["))
      {
        this.NodeType = XmlHelperNodeType.XmlData;
        // The name is the text between the nine-character "<![CDATA[" and the last "]]>", so
        // "<![CDATA[a<b]]>" gives "a<b".
        pos = newNodeText.LastIndexOf("]]>");
        _NodeName = newNodeText.Substring(9, pos-9);
      }
      else if (newNodeText.StartsWith("<?"))
      {
        this.NodeType = XmlHelperNodeType.Question;
        pos = newNodeText.IndexOf(" ", 2);
        // "<?xml version=..." gives "xml", and "<?go?>" gives "go".
        if (pos < 0)
        {
          pos = newNodeText.Length - 2;
        }
        _NodeName = newNodeText.Substring(2, pos - 2);
      }
      else if (newNodeText.StartsWith("<!--"))
      {
        this.NodeType = XmlHelperNodeType.Comment;
        // Drops the four-character opening and the three-character closing, so "<!--x-->" gives
        // "x"; any spaces around the text are kept.
        _NodeName = newNodeText.Substring(4, newNodeText.Length - 7);
      }
      else if (newNodeText.EndsWith("/>"))
      {
        this.NodeType = XmlHelperNodeType.NormalNoClosingTag;
        pos = newNodeText.IndexOf(" ");
        // "<item id=\"1\"/>" and "<item/>" give "item".
        if (pos < 0)
        {
          pos = newNodeText.Length - 2;
        }
        _NodeName = newNodeText.Substring(1, pos - 1);
      }
      else if (newNodeText.StartsWith("</"))
      {
        this.NodeType = XmlHelperNodeType.ClosingTag;
        // "</item>" gives "item".
        _NodeName = newNodeText.Substring(2, newNodeText.Length - 3);
      }
      else if (Regex.IsMatch(newNodeText, @"^<[a-zA-Z].*[a-zA-Z]?>$"))
      {
        this.NodeType = XmlHelperNodeType.NormalWithClosingTag;
        pos = newNodeText.IndexOf(" ");
        if (pos > 0)
        {
          // "<item id='1'>" gives "item", and "<item>" gives "item" through the branch below.
          _NodeName = newNodeText.Substring(1, pos - 1);
        }
        else {
          _NodeName = newNodeText.Substring(1, newNodeText.Length - 2);
        }

      }
    }


    public override string ToString()
    {
      return _NodeName;
    }
  }
}
