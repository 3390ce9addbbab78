/*
 * Static helpers that read or write an XmlNode's attributes by exact, case-sensitive name, and
 * find a direct child node by name ignoring case.
 */
using System;
using System.Xml;
using DtmAuditTool.Exceptions;

namespace DtmAuditTool.Helpers
{
    public class XmlHelper
    {
        /// <summary>
        /// Returns the value of the first attribute with that name, or throws XmlHelperException
        /// when none matches.
        /// </summary>
        public static string GetAttribute(XmlNode xmlNode, string sAttribute)
        {
            foreach (XmlAttribute xmlAttribut in xmlNode.Attributes)
            {
                if (xmlAttribut.Name == sAttribute)
                {
                    return xmlAttribut.Value;
                }
            }
            throw new XmlHelperException("GetAttribute: attribute not found");
        }

        /// <summary>
        /// Same search as GetAttribute, but returns an empty string instead of throwing, so a
        /// missing attribute and an empty value look the same.
        /// </summary>
        public static string TryToGetAttribute(XmlNode xmlNode, string sAttribute)
        {
            foreach (XmlAttribute xmlAttribut in xmlNode.Attributes)
            {
                if (xmlAttribut.Name == sAttribute)
                {
                    return xmlAttribut.Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Only updates an existing attribute; when none has that name, nothing is added and no
        /// error is raised.
        /// </summary>
        public static void SetAttribute(XmlNode xmlNode, string sAttribute, string sValue)
        {
            foreach (XmlAttribute xmlAttribut in xmlNode.Attributes)
            {
                if (xmlAttribut.Name == sAttribute)
                {
                    xmlAttribut.Value = sValue;
                }
            }
        }

        /// <summary>
        /// Returns the first direct child whose name matches ignoring case, or null when none does;
        /// a null parent throws XmlHelperException.
        /// </summary>
        public static XmlNode GetXmlChildNodeByName(XmlNode xmlNodeFather, string nodeName)
        {
            if (xmlNodeFather == null)
            {
                throw new XmlHelperException("xmlNodeFather is null");
            }
            if (xmlNodeFather.HasChildNodes)
            {
                foreach (XmlNode childNode in xmlNodeFather.ChildNodes)
                {
                    if (childNode.Name.Equals(nodeName, StringComparison.OrdinalIgnoreCase))
                    {
                        return childNode;
                    }
                }
            }
            return null;
        }
    }
}
