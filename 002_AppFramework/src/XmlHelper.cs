/*
 * Reads and writes the text of named child nodes under an XML element, matching names
 * case-insensitively under the current culture and acting only on the first match. The setters go
 * through FindOrCreateChild, so writing a missing child appends it, while AppendNewChild always
 * adds a fresh child even when one of that name exists.
 */
using System;
using System.Globalization;
using System.Xml;

public static class XmlHelper
{
    public static string GetChildText(XmlElement element, string name)
    {
        return XmlHelper.GetChildTextOrDefault(element, name, string.Empty);
    }

    public static string GetChildTextOrDefault(XmlElement element, string name, string defaultValue)
    {
        foreach (object child in element.ChildNodes)
        {
            XmlNode xmlNode = (XmlNode)child;
            // Only element children count here; a missing child returns defaultValue, while an
            // existing empty child returns an empty string.
            bool flag = xmlNode.NodeType == XmlNodeType.Element && string.Equals(xmlNode.Name, name, StringComparison.CurrentCultureIgnoreCase);
            if (flag)
            {
                return xmlNode.InnerText;
            }
        }
        return defaultValue;
    }

    public static object GetChildValueOrDefault(XmlElement element, string name, object defaultValue)
    {
        foreach (object child in element.ChildNodes)
        {
            XmlNode xmlNode = (XmlNode)child;
            bool flag = xmlNode.NodeType == XmlNodeType.Element && string.Equals(xmlNode.Name, name, StringComparison.CurrentCultureIgnoreCase);
            if (flag)
            {
                // Despite the object return type, a found child yields its InnerText as a string;
                // only the default keeps its own type.
                return xmlNode.InnerText;
            }
        }
        return defaultValue;
    }

    public static void SetChildInt(XmlElement element, string name, int value)
    {
        // Digits are formatted with the current culture's number format.
        XmlHelper.SetChildText(element, name, value.ToString(CultureInfo.CurrentCulture));
    }

    public static void SetChildText(XmlElement element, string name, string value)
    {
        XmlNode xmlNode = XmlHelper.FindOrCreateChild(element, name);
        bool flag = xmlNode != null;
        if (flag)
        {
            xmlNode.InnerText = value;
        }
    }

    public static void SetChildValue(XmlElement element, string name, object value)
    {
        XmlNode xmlNode = XmlHelper.FindOrCreateChild(element, name);
        bool flag = xmlNode != null;
        if (flag)
        {
            bool flag2 = value != null;
            if (flag2)
            {
                xmlNode.InnerText = value.ToString();
            }
            else
            {
                // A null value clears the child's text rather than removing the child.
                xmlNode.InnerText = string.Empty;
            }
        }
    }

    public static void RemoveChild(XmlElement element, string name)
    {
        XmlNode xmlNode = XmlHelper.FindChild(element, name);
        bool flag = xmlNode != null;
        if (flag)
        {
            element.RemoveChild(xmlNode);
        }
    }

    public static XmlNode FindChild(XmlElement element, string name)
    {
        foreach (object child in element.ChildNodes)
        {
            XmlNode xmlNode = (XmlNode)child;
            // Unlike the getters, this matches any node type, not just elements, and returns the
            // first match.
            bool flag = string.Equals(xmlNode.Name, name, StringComparison.CurrentCultureIgnoreCase);
            if (flag)
            {
                return xmlNode;
            }
        }
        return null;
    }

    public static XmlElement FindOrCreateChild(XmlElement element, string name)
    {
        XmlNode xmlNode = XmlHelper.FindChild(element, name);
        bool flag = xmlNode == null;
        if (flag)
        {
            // The element must belong to a document, since the new node is created through its
            // OwnerDocument.
            xmlNode = element.OwnerDocument.CreateElement(name);
            element.AppendChild(xmlNode);
        }
        // If the matched node is not an element, the cast yields null, and SetChildText and
        // SetChildValue then leave the document unchanged.
        return xmlNode as XmlElement;
    }

    public static XmlElement AppendNewChild(XmlElement element, string name)
    {
        XmlElement xmlElement = element.OwnerDocument.CreateElement(name);
        element.AppendChild(xmlElement);
        return xmlElement;
    }
}
