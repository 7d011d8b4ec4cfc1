/*
 * Tests the XmlHelper that finds the node under a text selection in raw XML, builds paths to it
 * and proposes XPath queries for it. The tests also cover the XmlHelperNode tag classifier and the
 * earlier XPathTool.XmlHelper, which is checked against the same cases. A selection is always
 * given as its text plus an offset into the same string, mostly found with IndexOf, so a fixture
 * can change without breaking the offsets. The aliases take XmlHelperNode and its type enum from
 * XPathTool, while the unqualified XmlHelper is the one from XPathAutoSuggest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using XPathAutoSuggest;
using XmlHelperNode = XPathTool.XmlHelperNode;
using XmlHelperNodeType = XPathTool.XmlHelperNodeType;

namespace XPathToolTests
{
    [TestFixture]
    public class XmlHelperTest
    {
        /// <summary>
        /// GetTagNameTest uses offsets fixed against this exact literal, leading spaces included.
        /// Any change to the literal's whitespace moves those offsets.
        /// </summary>
        private string _SampleXml = @"<?xml version=""1.0"" encoding=""ISO-8859-1""?>
                                <bookstore>
                                    <!--Comment-->
                                    <book>
                                      <title lang=""eng"">Harry Potter</title>
                                      <price>29.99</price>
                                    </book>
                                    <book>
                                        <![CDATA[
                                        function matchwo(a,b)
                                        {
                                        if (a < b && a < 0) then
                                          {
                                          return 1;
                                          }
                                        else
                                          {
                                          return 0;
                                          }
                                        }
                                        ]]>
                                    </book>

                                    <book>
                                      <title lang=""eng"">Learning XML</title>
                                      <price>39.95</price>
                                    </book>
                                    <book>
                                      <title lang=""fr"">Nodes for Dummies</title>
                                      <price>3.95</price>
                                    </book>

                                </bookstore>";

        /// <summary>
        /// Deeper nesting than the bookstore, with attributes on self-closing elements. The
        /// Celebrities lines are indented with tabs mixed with spaces, so the scanner meets both
        /// kinds of whitespace.
        /// </summary>
        private string _SampleXml2 = @"<?xml version=""1.0""?>
                                        <countries>
                                          <country name=""America"" size=""large"">
                                            <provinces>
                                              <province>Alabama</province>
                                              <province>Alaska</province>
                                              <province>Arkansas</province>
                                              <province>California</province>
                                            </provinces>
                                            <Products>
                                              <Product name=""Weapons"" />
                                              <Product name=""Culture"" />
                                            </Products>
	                                        <Celebrities>
		                                        <Celebrity name=""Steve Jobs"" />
	                                        </Celebrities>
                                          </country>
                                          <country name=""Canada"" size=""large"">
                                            <provinces>
                                              <province>Alberta</province>
                                              <province>British Columbia</province>
                                              <province>Manitoba</province>
                                            </provinces>
                                          </country>
                                        </countries>";


        /// <summary>
        /// GetNodePath returns the plain path to the selected node. Its out parameters return a
        /// node name, the positional path (the value named filterName) and a child node.
        /// </summary>
        [Test]
        public void GetNodeTest()
        {
            string nodeName;
            string childNode;

            var index = _SampleXml.IndexOf("Harry Potter");
            string filterName;
            XmlHelper helper = new XmlHelper();
            string xpath = helper.GetNodePath(_SampleXml, "Harry Potter", index, out nodeName, out filterName, out childNode);
            Assert.AreEqual("/bookstore/book/title", xpath, "Failed to generate simple node path to /bookstore/book/title");

            index = _SampleXml.IndexOf("Learning XML");
            xpath = helper.GetNodePath(_SampleXml, "Learning XML", index, out nodeName, out filterName, out childNode);
            // The plain path is the same for every book title. Only the positional path tells the
            // second title hit apart from the first.
            Assert.AreEqual("/bookstore/book/title", xpath, "Failed to find second instance of /bookstore/book/title");

            index = _SampleXml.IndexOf("39.95");
            xpath = helper.GetNodePath(_SampleXml, "39.95", index, out nodeName, out filterName, out childNode);
            Assert.AreEqual("/bookstore/book/price", xpath);

            index = _SampleXml.IndexOf("Nodes for Dummies");
            xpath = helper.GetNodePath(_SampleXml, "Nodes for Dummies", index, out nodeName, out filterName, out childNode);
            Assert.AreEqual("/bookstore/book/title", xpath);
            // The CDATA-only book counts as a sibling, so "Nodes for Dummies" is in book[4].
            Assert.IsTrue(filterName.Contains("book[4]"), "Expected the indexed path to contain a reference to the 4th book");

            // An earlier sibling of an ancestor (name) must not become a step of the indexed path.
            string config = "<config><name>web</name><settings><port>8080</port></settings></config>";
            helper.GetNodePath(config, "8080", config.IndexOf("8080"), out nodeName, out filterName, out childNode);
            // Trace: name and settings are both children of config, but only settings encloses
            // port. The steps are therefore config[1], settings[1] and port[1], with no step for
            // name.
            Assert.AreEqual("/config[1]/settings[1]/port[1]", filterName);

            // Self-closing siblings and a sibling of another name between them still count.
            string shop = "<shop><item>Pen</item><box/><box><item>In</item></box><item/><item>Cap</item></shop>";
            helper.GetNodePath(shop, "Cap", shop.IndexOf("Cap"), out nodeName, out filterName, out childNode);
            // Trace: Pen is item 1. The item inside the second box is nested one level deeper and
            // is not counted. The self-closing item is item 2, so Cap is item 3.
            Assert.AreEqual("/shop[1]/item[3]", filterName);

          }

        /// <summary>
        /// One case a branch of GetXPathQueries: an attribute value, an attribute value in a
        /// self-closing element, part of an element's text, part of the text in the last element
        /// of a short document, a whole numeric value, text right after a comment, and a selection
        /// at the start, which gives no queries.
        /// </summary>
        [Test]
        public void GetXPathQueries_Suggests_By_Selection_Kind()
        {
            XmlHelper helper = new XmlHelper();

            // Adding 1 skips the opening quote, so the offset points at the f of fr. A selection
            // inside an attribute value gives only the attribute predicate query.
            var queries = helper.GetXPathQueries(_SampleXml, "fr", _SampleXml.IndexOf("\"fr\"") + 1);
            Assert.AreEqual(new[] { "/bookstore/book/title[@lang='fr']" }, queries.Select(q => q.Query).ToArray());

            // The value sits in a self-closing element. The query again holds only the attribute
            // predicate, with every step unindexed.
            queries = helper.GetXPathQueries(_SampleXml2, "Culture", _SampleXml2.IndexOf("Culture"));
            Assert.AreEqual(new[] { "/countries/country/Products/Product[@name='Culture']" }, queries.Select(q => q.Query).ToArray());

            // "Learning " is 9 characters long, so the offset lands on X. XPath substring
            // positions start at 1, which makes X character 10 and gives substring(., 10, 3) for
            // the three characters.
            queries = helper.GetXPathQueries(_SampleXml, "XML", _SampleXml.IndexOf("Learning XML") + 9);
            Assert.IsTrue(queries.Any(q => q.Query == "/bookstore/book/title[substring(., 10, 3)='XML']"),
                "Partial text did not give a substring query on its own element");

            // Trace: offsets 0 to 5 are "<a><b>", so x is at 6 and y is at 7. y is the second
            // character of b's text, hence substring(., 2, 1). The order is plain path, positional
            // path, substring query.
            queries = helper.GetXPathQueries("<a><b>xyz</b></a>", "y", 7);
            Assert.AreEqual(new[] { "/a/b", "/a[1]/b[1]", "/a/b[substring(., 2, 1)='y']" }, queries.Select(q => q.Query).ToArray());

            // A whole numeric value gives both a string-equality filter and a numeric >=
            // comparison on the parent book.
            queries = helper.GetXPathQueries(_SampleXml, "39.95", _SampleXml.IndexOf("39.95"));
            Assert.IsTrue(queries.Any(q => q.Query == "/bookstore/book[price=\"39.95\"]/price"));
            Assert.IsTrue(queries.Any(q => q.Query == "/bookstore/book[price>=39.95]/price"));

            string noted = "<a><b><!--c-->xyz</b></a>";
            queries = helper.GetXPathQueries(noted, "xyz", noted.IndexOf("xyz"));
            // The comment before the text does not count as part of the value. The filter compares
            // b with the whole text "xyz" and is placed on b's parent a.
            Assert.AreEqual(new[] { "/a/b", "/a[1]/b[1]", "/a[b=\"xyz\"]/b" }, queries.Select(q => q.Query).ToArray());

            // A selection that starts on markup rather than on text or an attribute value gives an
            // empty list.
            Assert.IsEmpty(helper.GetXPathQueries("<a>x</a>", "<a", 0));
        }

        /// <summary>
        /// The earlier XPathTool.XmlHelper counts positions as XmlHelper does: past a sibling of
        /// another name, a self-closing sibling and an earlier sibling of an ancestor, and after a
        /// CDATA section that the closing tag follows at once.
        /// </summary>
        [Test]
        public void Earlier_XmlHelper_Positional_Query()
        {
            var helper = new XPathTool.XmlHelper();
            string shop = "<shop><item>Pen</item><box/><box><item>In</item></box><item/><item>Cap</item></shop>";
            // Index 1 is the positional query, following the order plain, positional, value seen
            // in the other cases.
            Assert.AreEqual("/shop[1]/item[3]", helper.GetXPathQueries(shop, "Cap", shop.IndexOf("Cap"))[1].Query);

            string xml = "<a><b><![CDATA[x]]></b><b>y</b></a>";
            // Searching for ">y<" and adding 1 anchors the offset on the text between the tags,
            // not on some other character.
            var queries = helper.GetXPathQueries(xml, "y", xml.IndexOf(">y<") + 1);
            // The first b is closed after its CDATA section. The second b is therefore its sibling
            // at position 2, not its child.
            Assert.AreEqual(new[] { "/a/b", "/a[1]/b[2]", "/a[b=\"y\"]/b" }, queries.Select(q => q.Query).ToArray());
        }

        /// <summary>
        /// The earlier XmlHelper for an attribute value in a self-closing element, text in the last
        /// element of a short document, text right after a comment, and a selection at the start.
        /// </summary>
        [Test]
        public void Earlier_XmlHelper_Suggests_By_Selection_Kind()
        {
            var helper = new XPathTool.XmlHelper();
            string room = "<room><lamp id=\"L1\"/><lamp id=\"L2\"/></room>";
            // "L2" sits in the second self-closing lamp. Only the attribute predicate query comes
            // back.
            var queries = helper.GetXPathQueries(room, "L2", room.IndexOf("L2"));
            Assert.AreEqual(new[] { "/room/lamp[@id='L2']" }, queries.Select(q => q.Query).ToArray());

            queries = helper.GetXPathQueries("<a><b>xyz</b></a>", "y", 7);
            // Index 2 is the third query, the substring one.
            Assert.AreEqual("/a/b[substring(., 2, 1)='y']", queries[2].Query);

            string noted = "<a><b><!--c-->xyz</b></a>";
            queries = helper.GetXPathQueries(noted, "xyz", noted.IndexOf("xyz"));
            // Here too the comment before the text is skipped, and the value filter sits on the
            // parent a.
            Assert.AreEqual("/a[b=\"xyz\"]/b", queries[2].Query);

            Assert.IsEmpty(helper.GetXPathQueries("<a>x</a>", "<a", 0));
        }

        /// <summary>
        /// A CDATA section followed at once by its element's closing tag must not hide that tag
        /// from the scanner, or later selections get the closed element as a parent.
        /// </summary>
        [Test]
        public void GetXPathQueries_After_CData_Before_Closing_Tag()
        {
            string xml = "<a><b><![CDATA[x]]></b><b>y</b></a>";
            // The expected paths have b directly under a at position 2. If the closing tag after
            // the CDATA section were not seen, the second b would come out nested in the first.
            var queries = new XmlHelper().GetXPathQueries(xml, "y", xml.IndexOf(">y<") + 1);
            Assert.AreEqual("/a/b", queries[0].Query);
            Assert.AreEqual("/a[1]/b[2]", queries[1].Query);
        }

        [Test]
        public void ValidateXml_Gives_Message_Only_For_Malformed_Xml()
        {
            XmlHelper helper = new XmlHelper();
            // A mismatched closing tag gives a non-empty message. A well-formed document gives an
            // empty string.
            Assert.IsNotEmpty(helper.ValidateXml("<a><b></a>"));
            Assert.AreEqual(string.Empty, helper.ValidateXml(_SampleXml));
        }

        [Test]
        public void GetNodeNameTest()
        {
            int index = 0;
            XmlHelperNode node;
            int closeIndex = 0;
            XmlHelper help = new XmlHelper();

            // index and closeIndex are passed by ref, so GetNode can move them past the tag it
            // read. For the XML declaration, the node name is the target "xml".
            help.GetNode(@"<?xml version=""1.0"" encoding=""ISO-8859-1""?><bookstore>", out node, ref index, ref closeIndex);
            Assert.AreEqual("xml", node.NodeName, "Failed to retrieve the node name");
        }

        [Test]
        public void New_XmlNoSde_Handles_Separate_Close_Tag()
        {
            string fullTag = @"</book>";
            // A tag starting with "</" is classified as a closing tag. Its name excludes the slash
            // and the angle brackets.
            var xmlNode = new XmlHelperNode(fullTag);
            Assert.AreEqual(XmlHelperNodeType.ClosingTag, xmlNode.NodeType);
            Assert.AreEqual("book", xmlNode.NodeName);

        }

        [Test]
        public void New_XmlNode_HandlesNormal_Tag()
        {
            string fullTag = @"<book>";
            var xmlNode = new XmlHelperNode(fullTag);
            // An opening tag, with or without attributes, is classified as one that expects a
            // separate closing tag. The name stops before the first attribute.
            Assert.AreEqual(XmlHelperNodeType.NormalWithClosingTag, xmlNode.NodeType);
            Assert.AreEqual("book", xmlNode.NodeName);

        }

        [Test]
        public void New_XmlNode_Handles_Normal_Tag_With_Attribute()
        {
            string fullTag = @"<book language=""eng"">";
            var xmlNode = new XmlHelperNode(fullTag);
            Assert.AreEqual(XmlHelperNodeType.NormalWithClosingTag, xmlNode.NodeType);
            Assert.AreEqual("book", xmlNode.NodeName);

        }

        [Test]
        public void New_XmlNode_Handles_Slash_Close_SameTag()
        {
            string fullTag = @"<book />";
            var xmlNode = new XmlHelperNode(fullTag);
            // A self-closing tag gives the same type and name whether or not a space comes before
            // "/>".
            Assert.AreEqual(XmlHelperNodeType.NormalNoClosingTag, xmlNode.NodeType);
            Assert.AreEqual("book", xmlNode.NodeName);

            xmlNode = new XmlHelperNode(@"<book/>");
            Assert.AreEqual(XmlHelperNodeType.NormalNoClosingTag, xmlNode.NodeType);
            Assert.AreEqual("book", xmlNode.NodeName);

        }

        [Test]
        public void New_XmlNode_Handles_Comment()
        {
            string fullTag = @"<!--test comment-->";
            var xmlNode = new XmlHelperNode(fullTag);
            Assert.AreEqual(XmlHelperNodeType.Comment, xmlNode.NodeType);
            // For a comment, NodeName holds the comment's inner text without the "<!--" and "-->"
            // delimiters.
            Assert.AreEqual("test comment", xmlNode.NodeName);

        }

        [Test]
        public void New_XmlNode_Handles_Question()
        {
            string fullTag = @"<?xml version=""1.0"" encoding=""ISO-8859-1""?>";
            var xmlNode = new XmlHelperNode(fullTag);
            // A tag starting with "<?" is classified as Question, and its name is the target that
            // follows "<?".
            Assert.AreEqual(XmlHelperNodeType.Question, xmlNode.NodeType);
            Assert.AreEqual("xml", xmlNode.NodeName);

            // An instruction whose target no space follows.
            Assert.AreEqual("go", new XmlHelperNode("<?go?>").NodeName);

        }

        [Test]
        public void New_XmlNode_Handles_CData()
        {
            // The CDATA text spans several lines and ends in "//]]>". Classification must still
            // come out as XmlData.
            string fullTag = @"<![CDATA[
                                function matchwo(a,b)
                                {
                                if (a < b && a < 0) then
                                  {
                                  return 1;
                                  }
                                else
                                  {
                                  return 0;
                                  }
                                }
                                //]]>";
            var xmlNode = new XmlHelperNode(fullTag);
            Assert.AreEqual(XmlHelperNodeType.XmlData, xmlNode.NodeType);

        }



        [Test]
        public void Aggregate_Stack_Has_Expected_Sequence()
        {
            // Stack enumerates from top to bottom, so Reverse yields push order. Aggregating after
            // the pop rebuilds the root-first sequence of the remaining entries, without "price".
            Stack<string> stack = new Stack<string>();
            stack.Push("<bookstore>");
            stack.Push("<books>");
            stack.Push("<book>");
            stack.Push("price");
            stack.Pop();;

            string all = stack.Reverse().Aggregate((s1, s2) => s1 + s2);
            Console.WriteLine(all);
            Assert.AreEqual("<bookstore><books><book>", all);
        }


        [Test]
        public void GetPathFromPoint()
        {
            var text = "Learning XML";
            string innerText;
            string lineTag;
            var index = this._SampleXml.IndexOf(text);
            string childNode;
            var ihelper = new XmlHelper();
            // Only the returned path is checked; the out values are ignored.
            var path = ihelper.GetNodePath(_SampleXml, text, index, out innerText, out childNode, out lineTag);
            Assert.AreEqual(@"/bookstore/book/title", path);
        }

        [Test]
        public void GetNodeVal_Test()
        {
            var text = "39.95";
            var index = this._SampleXml.IndexOf(text);
            var ihelper = new XmlHelper();
            // GetNodeVal takes only an offset and returns the whole text of the node that contains
            // it.
            var path = ihelper.GetNodeVal(_SampleXml, index);
            Assert.AreEqual(@"39.95", path, "Failed simple node value selection");
        }

        [Test]
        public void GetTagNameTest()
        {
            string xml = _SampleXml;
            // These offsets are tied to the exact characters of _SampleXml. The expected result is
            // the attribute name "lang".
            int innerTextIndex = 233;
            int innerTextIndex2 = 236;
            int fullTagIndex = 220;
            string expectedName = "lang";

            XmlHelper helper = new XmlHelper();
            string name = helper.GetTagName(xml, innerTextIndex, innerTextIndex2, fullTagIndex);
            Assert.AreEqual(expectedName, name);

        }

        [Test]
        public void GetNodeValTest()
        {
            string text = "Learning XML";
            var index = this._SampleXml.IndexOf(text);
            var ihelp = new XmlHelper();
            string path = ihelp.GetNodeVal(_SampleXml, index);
            Assert.AreEqual(text, path);
            // An offset anywhere from the first to the last character of the text returns the same
            // whole text.
            path = ihelp.GetNodeVal(_SampleXml, index + 1);
            Assert.AreEqual(text, path);
            path = ihelp.GetNodeVal(_SampleXml, (index + text.Length - 1));
            Assert.AreEqual(text, path);
        }
        

        /// <summary>
        /// GetNodePath supplements any partial name matches
        /// with NodeText attributes. Since multiple QueryDescPairs
        /// can return multiple hits on the nodeText, we must
        /// make sure GetNodePath is only invoked only once for 
        /// every invocation of ExcuteSuggest().
        /// </summary>
        /// <remarks>
        /// It is not mocking the result of
        /// identical QueryDescPairs generated in ExecuteSuggest().
        /// </remarks>
        [Test]
        public void GetNodePath_MultipleRepeats_Test()
        {
            // No assertion follows, so the test passes as long as both calls complete without an
            // exception.
            var index = this._SampleXml2.IndexOf("Manitoba");
            var indexMap = new Dictionary<string, int>();
            string nodeName, filterName;
            var ihelper = new XmlHelper();
            
            // innerTextAttr is both an out argument and the target of the assignment. The return
            // value is assigned after the call, so the variable ends up holding the returned path.
            string innerTextAttr = ihelper.GetNodePath(_SampleXml2, "Manitoba", index, out nodeName, out filterName, out innerTextAttr);

            index = this._SampleXml.IndexOf("39.95");
            innerTextAttr = ihelper.GetNodePath(_SampleXml, "39.95", index, out nodeName, out filterName, out innerTextAttr);


        }

    }
}
