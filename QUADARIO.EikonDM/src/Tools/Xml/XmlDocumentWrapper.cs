/*
 * Wraps System.Xml nodes and documents behind IXmlNode, IXmlDocument and IXmlNodeList so callers
 * work with interfaces rather than XmlNode itself. XmlNodeWrapper forwards text, XPath and
 * attribute calls to a Context node. XmlDocumentWrapper overrides Context to be the root element,
 * so document-level paths resolve from that element rather than the document node. Loading goes
 * through XmlUtilities into a local reference, and Replace copies any newly produced document's
 * root into the wrapper's own XmlDocument, so the wrapper keeps one document object across loads.
 * Query results and created nodes get fresh wrappers on every call, so wrapper identity means
 * nothing.
 */
using global::System.Collections.Generic;
using global::System.IO;
using global::System.Linq;
using global::System.Xml;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Tools.Xml
{
    /// <summary>
    /// The nodes found by SelectNodes.
    /// </summary>
    interface IXmlNodeList : IEnumerable<IXmlNode>
    {
    }

    /// <summary>
    /// The base list constructor copies the nodes when the list is built, so the list does not
    /// follow later edits to the document.
    /// </summary>
    internal class XmlNodeListWrapper : List<IXmlNode>, IXmlNodeList
    {
        public XmlNodeListWrapper(IEnumerable<IXmlNode> nodes) : base(nodes)
        {
        }
    }

    internal class XmlNodeWrapper : IXmlNode
    {
        /// <summary>
        /// For a document wrapper this is the XmlDocument itself, while Context may be its root
        /// element instead.
        /// </summary>
        private readonly XmlNode _node;

        public XmlNodeWrapper(XmlNode node)
        {
            _node = node;
        }

        /// <summary>
        /// The node that paths start from: the root element for a document.
        /// </summary>
        protected virtual XmlNode Context
        {
            get { return _node; }
        }

        /// <summary>
        /// Always the wrapped node, never Context, which is why AppendChild on another wrapper
        /// inserts exactly this node.
        /// </summary>
        public XmlNode Instance
        {
            get { return _node; }
        }

        public string InnerText
        {
            // Goes through Context, so on a document wrapper these read and write the root
            // element's content, not the whole document.
            get { return Context.InnerText; }
            set { Context.InnerText = value; }
        }

        public string InnerXml
        {
            get { return Context.InnerXml; }
            set { Context.InnerXml = value; }
        }

        public IXmlNode SelectSingleNode(string xPath)
        {
            XmlNode node = Context.SelectSingleNode(xPath);
            // No match stays null instead of becoming an empty wrapper, so callers must check for
            // null.
            return node == null ? null : new XmlNodeWrapper(node);
        }

        public void AppendChild(IXmlNode node)
        {
            // The appended node must belong to the same XmlDocument as Context, as nodes from
            // CreateNode on the same document wrapper do; otherwise XmlNode.AppendChild throws.
            Context.AppendChild(node.Instance);
        }

        public string GetAttributeValue(string attributeName, string defaultValue)
        {
            return XmlUtilities.GetNodeAttribute(Context, attributeName, defaultValue);
        }

        public string GetNodeChildTextXML(string nodeName, string defaultValue)
        {
            return XmlUtilities.GetNodeChildTextXML(Context, nodeName, defaultValue);
        }
    }

    /// <summary>
    /// IXmlDocument over XmlDocument; paths are taken from the root element. The resources are
    /// the XML files embedded in this assembly.
    /// </summary>
    internal class XmlDocumentWrapper : XmlNodeWrapper, IXmlDocument
    {
        /// <summary>
        /// The one XmlDocument this wrapper owns for its whole life; later loads copy content into
        /// it rather than swapping it out.
        /// </summary>
        private readonly XmlDocument _document;

        public XmlDocumentWrapper() : this(new XmlDocument())
        {
        }

        /// <summary>
        /// Hands the document to the base as its node, so the IXmlNode Instance of a document
        /// wrapper is the document itself.
        /// </summary>
        private XmlDocumentWrapper(XmlDocument document) : base(document)
        {
            _document = document;
        }

        protected override XmlNode Context
        {
            // Falls back to the document node when there is no root element yet, as right after
            // construction, so the first AppendChild adds the root.
            get { return (XmlNode)_document.DocumentElement ?? _document; }
        }

        XmlDocument IXmlDocument.Instance
        {
            get { return _document; }
        }

        public IXmlDocument Create()
        {
            // Returns a separate empty wrapper that shares nothing with this one.
            return new XmlDocumentWrapper();
        }

        /// <summary>
        /// This document, or null when the text is not XML.
        /// </summary>
        public IXmlDocument LoadXml(string xml)
        {
            // The helper takes the document by ref and may hand back another instance; copying the
            // field into a local keeps _document readonly and lets Replace detect the swap.
            XmlDocument document = _document;
            // Only a result of 0 counts as success; any other code returns null without calling
            // Replace.
            return XmlUtilities.loadDocumentFromString(ref document, xml) == 0 ? Replace(document) : null;
        }

        /// <summary>
        /// This document, or null when the file cannot be loaded.
        /// </summary>
        public IXmlDocument LoadFromPath(string path)
        {
            // Success returns this directly, because Load has already run Replace.
            return Load(path) == 0 ? this : null;
        }

        public int Load(string path)
        {
            XmlDocument document = _document;
            int result = XmlUtilities.loadDocumentFromUrl(ref document, path);
            // Replace runs before the result is looked at; the caller interprets the returned
            // code.
            Replace(document);
            return result;
        }

        public int LoadFromAssemblyResource(string resourceName)
        {
            // The name must be the full manifest resource name in the assembly that holds this
            // class; an unknown name gives a null stream and -1.
            using (Stream stream = typeof(XmlDocumentWrapper).Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    return -1;
                }
                try
                {
                    // XmlDocument.Load replaces the current content. Only XmlException becomes -1,
                    // and other exceptions reach the caller.
                    _document.Load(stream);
                    return 0;
                }
                catch (XmlException)
                {
                    return -1;
                }
            }
        }

        public bool SaveFromResourceToFile(string resourceName, string path)
        {
            // Short-circuits, so nothing is saved when the resource does not load. The document
            // keeps the resource content afterwards.
            return LoadFromAssemblyResource(resourceName) == 0 && Save(path) == 0;
        }

        public int SetNodeChildText(string xpath, string text)
        {
            // Paths are taken from the root element (Context), not from the document node.
            return XmlUtilities.SetNodeChildText(Context, xpath, text);
        }

        public string GetNodeChildText(string xPath, string defaultValue)
        {
            return XmlUtilities.GetNodeChildText(Context, xPath, defaultValue);
        }

        public int Save(string path, bool Reformating = false)
        {
            return XmlUtilities.saveDocument(_document, path, Reformating);
        }

        public IXmlNode CreateNode(XmlNodeType type, string name, string namespaceURI)
        {
            // The node is owned by _document but stays detached until it is passed to AppendChild.
            return new XmlNodeWrapper(_document.CreateNode(type, name, namespaceURI));
        }

        public IXmlNodeList SelectNodes(string xpath)
        {
            XmlNodeList nodes = Context.SelectNodes(xpath);
            // Each matched node gets a new wrapper, and the whole result is copied into a list
            // immediately.
            return nodes == null ? null : new XmlNodeListWrapper(nodes.Cast<XmlNode>().Select(node => (IXmlNode)new XmlNodeWrapper(node)));
        }

        private IXmlDocument Replace(XmlDocument loaded)
        {
            // When the helper loaded in place the reference is unchanged and there is nothing to
            // copy.
            if (!ReferenceEquals(loaded, _document))
            {
                _document.RemoveAll();
                // A deep ImportNode copies the whole root tree into _document. Only the root
                // element is carried over, so a declaration or comments outside it are not kept.
                _document.AppendChild(_document.ImportNode(loaded.DocumentElement, true));
            }
            return this;
        }
    }
}
