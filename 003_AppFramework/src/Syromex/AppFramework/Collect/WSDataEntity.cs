/*
 * Builds usage messages in two forms at once, as XML and as EventRecord objects, so each appended
 * value lands in both. A WSDataUnit owns an XmlDocument holding a declaration and one root
 * element. CreateObject hands out WSDataObject items bound to that same document; these are filled
 * with Append and then attached through Append(WSDataObject), which also links their records as
 * children. GetContent returns the XML text, while PushEntity registers the record tree. XML
 * errors are swallowed, so the record side keeps receiving values even when the XML side could not
 * be built.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Syromex.AppFramework.Collect {
    public class WSDataObject {
        public XmlDocument document;
        public XmlElement nodeRoot;

        /// <summary>
        /// Assigned in the constructor even when the document or element could not be created.
        /// </summary>
        internal EventRecord tracker;

        public WSDataObject(XmlDocument ownerDocument, string nodeName) {
            try {
                // With a null owner document, both document and nodeRoot stay null and this object
                // only feeds its tracker.
                if (ownerDocument != null) {
                    document = ownerDocument;
                    nodeRoot = ownerDocument.CreateElement(nodeName);
                }
            }
            catch { }

            tracker = new EventRecord(nodeName);
        }

        public void Append(string nodeName, string nodeValue) {
            AppendValue(nodeName, nodeValue);
        }

        public void Append(string nodeName, long nodeValue) {
            AppendValue(nodeName, nodeValue);
        }

        public void Append(string nodeName, int nodeValue) {
            AppendValue(nodeName, nodeValue);
        }

        public void Append(string nodeName, double nodeValue) {
            AppendValue(nodeName, nodeValue);
        }

        public void Append(string nodeName, float nodeValue) {
            AppendValue(nodeName, nodeValue);
        }

        public void Append(string nodeName, bool nodeValue) {
            AppendValue(nodeName, nodeValue);
        }
        
        /// <summary>
        /// A null or empty name is dropped from both the XML and the tracker.
        /// </summary>
        private void AppendValue(string name, object value) {
            if (string.IsNullOrEmpty(name)) {
                return;
            }

            try {
                if (document != null && nodeRoot != null) {
                    // Two kinds of failure are absorbed by the catch: CreateElement rejects names
                    // that are not valid XML names, such as one containing a space, and a null
                    // string value makes ToString throw. Either way no element is added, but the
                    // tracker below still receives the property.
                    XmlElement element = document.CreateElement(name);
                    element.InnerText = value.ToString();
                    nodeRoot.AppendChild(element);
                }
            }
            catch { }

            // try to generate content for events.
            if (tracker != null) {
                tracker.AddProperty(name, value);
            }
        }
    }

    /// <summary>
    /// Data Unit can be a message or an event.
    /// </summary>
    public class WSDataUnit {

        /// <summary>
        /// Created by the field initializer, so GetContent never sees a null document.
        /// </summary>
        private XmlDocument document = new XmlDocument();
        private XmlElement rootElement;

        private EventRecord tracker;

        /// <summary>
        /// messageNode serves as both the XML root element name and the record's name, which Name
        /// returns.
        /// </summary>
        public WSDataUnit(string messageNode) {
            try {
                var decl = document.CreateXmlDeclaration("1.0", "UTF-8", null);
                document.AppendChild(decl);

                rootElement = document.CreateElement(messageNode);
                document.AppendChild(rootElement);
            }
            catch { }

            tracker = new EventRecord(messageNode);
        }

        public string Name {
            get{ return null == tracker ? string.Empty : tracker.Name; }
        }

        /// <summary>
        /// Overwrites the record's Edition, Build and Language. The XML content is not changed.
        /// </summary>
        public void ChangeProduction(string appid, int pid, string pversion) {
            tracker.Edition = appid;
            tracker.Build = pid;
            tracker.Language = pversion;
        }

        public WSDataObject CreateObject() {
            // Items share this unit's document, which is what lets Append(WSDataObject) place
            // their element under the root. Every item is named "item".
            WSDataObject object2 = new WSDataObject(this.document, "item");
            return object2;
        }

        public void Append(string nodeName, string nodeValue) {
            AppendValue(nodeName, nodeValue);
        }

        public void Append(string nodeName, long nodeValue) {
            AppendValue(nodeName, nodeValue);
        }

        public void Append(string nodeName, int nodeValue) {
            AppendValue(nodeName, nodeValue);
        }

        public void Append(string nodeName, double nodeValue) {
            AppendValue(nodeName, nodeValue);
        }

        public void Append(string nodeName, float nodeValue) {
            AppendValue(nodeName, nodeValue);
        }

        public void Append(string nodeName, bool nodeValue) {
            AppendValue(nodeName, nodeValue);
        }

        private void AppendValue(string name, object value) {
            if (string.IsNullOrEmpty(name)) {
                return;
            }

            try {
                if (rootElement != null) {
                    XmlElement element = document.CreateElement(name);
                    element.InnerText = value.ToString();
                    rootElement.AppendChild(element);
                }
            }
            catch { }

            // try to generate content for events.
            if (tracker != null) {
                tracker.AddProperty(name, value);
            }
        }

        /// <summary>
        /// The item's element object itself is appended, so values added to the item afterwards
        /// still appear in this unit's XML.
        /// </summary>
        public void Append(WSDataObject entity) {
            if (rootElement != null) {
                rootElement.AppendChild(entity.nodeRoot);
            }

            if (tracker != null) {
                tracker.AddChild(entity.tracker);
            }
        }

        /// <summary>
        /// The result includes the XML declaration, since that is part of the document's InnerXml.
        /// </summary>
        public string GetContent() {
            return null == document ? string.Empty : document.InnerXml;
        }

        /// <summary>
        /// Only the record tree is passed to Register; the XML document plays no part in this call.
        /// </summary>
        public void PushEntity() {
            if (tracker != null) {
                tracker.Register();
            }
        }
    }
}
