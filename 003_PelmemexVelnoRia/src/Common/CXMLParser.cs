/*
 * Loads an XML file once into an in-memory tree of element names and attributes, then answers
 * reads against a movable current node. ParseXMLFile must succeed before anything else returns
 * data. After that, StepIntoChild and StepOut move the current node, and the attribute reads
 * resolve names from it. Every read ends in TryConvert, which turns the attribute text into the
 * requested type. A missing node or attribute, or text that does not convert, makes the read
 * return false and leaves the caller's value as it was.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// Reads a configuration XML into a tree of CXMLElement and walks it: StepIntoChild/StepOut
    /// move the current node, GetAttributeValue reads an attribute of the current node or of a
    /// named element below it. Missing elements or attributes, and values that do not convert,
    /// give false and leave the value as it was.
    /// Written from its callers (protocol templates, chip definitions, application data).
    /// </summary>
    public class CXMLParser
    {
        /// <summary>
        /// Set only by ParseXMLFile. ReadHeaderInfo always searches from here, wherever the walk
        /// currently is.
        /// </summary>
        private CXMLElement m_Root;
        private CXMLElement m_Current;
        /// <summary>
        /// Nodes left by StepIntoChild, most recent on top, so that StepOut can return to them in
        /// reverse order.
        /// </summary>
        private Stack<CXMLElement> m_Path = new Stack<CXMLElement>();

        public CXMLParser()
        {
        }

        /// <summary>
        /// The node the walk starts from; setting it forgets the way back.
        /// </summary>
        public CXMLElement CurrentRootNode
        {
            get { return m_Current; }
            // After this setter, StepOut returns false until StepIntoChild is called again.
            set { m_Current = value; m_Path.Clear(); }
        }

        /// <summary>
        /// Loads the file and checks that its root element is strRootName.
        /// </summary>
        public bool ParseXMLFile(string strFileName, string strRootName)
        {
            // Cleared first so that a failed parse keeps no node from an earlier file. Later reads
            // then find null and return false.
            m_Root = null;
            m_Current = null;
            m_Path.Clear();
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // A document that declares a DTD makes the reader throw, and the catch turns that
                // into false.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.IgnoreComments = true;
                XmlDocument doc = new XmlDocument();
                using (FileStream stream = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
                using (XmlReader reader = XmlReader.Create(stream, settings))
                {
                    doc.Load(reader);
                }
                // The root name is compared case-sensitively.
                if (doc.DocumentElement == null || doc.DocumentElement.Name != strRootName)
                    return false;
                m_Root = BuildElement(doc.DocumentElement);
                m_Current = m_Root;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies element names and attributes recursively, keeping document order. Text, comments
        /// and other node kinds are dropped, so a value can only come from an attribute.
        /// </summary>
        private static CXMLElement BuildElement(XmlElement node)
        {
            CXMLElement element = new CXMLElement(node.Name);
            foreach (XmlAttribute attr in node.Attributes)
            {
                StStringPair pair = new StStringPair();
                pair.m_strName = attr.Name;
                pair.m_strValue = attr.Value;
                element.m_arAttributes.Add(pair);
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlElement)
                    element.Add(BuildElement((XmlElement)child));
            }
            return element;
        }

        /// <summary>
        /// Reads the attributes of the document's Info element; fields it lacks stay null.
        /// </summary>
        public PelmemexXmlHeaderInfo ReadHeaderInfo()
        {
            PelmemexXmlHeaderInfo info = new PelmemexXmlHeaderInfo();
            // Only a direct child of the root counts. If the last parse failed, m_Root is null and
            // every field keeps its default.
            CXMLElement infoNode = FindChild(m_Root, "Info");
            if (infoNode == null)
                return info;
            foreach (System.Reflection.FieldInfo field in typeof(PelmemexXmlHeaderInfo).GetFields())
            {
                string value = GetAttribute(infoNode, field.Name);
                if (value != null)
                    field.SetValue(info, value);
            }
            return info;
        }

        public bool HasChildNode(string strName)
        {
            return FindChild(m_Current, strName) != null;
        }

        public CXMLElement FindChildNode(string strName)
        {
            return FindChild(m_Current, strName);
        }

        public bool StepIntoChild(string strName)
        {
            CXMLElement child = FindChild(m_Current, strName);
            if (child == null)
                return false;
            // The node is pushed before m_Current moves; otherwise StepOut could not come back
            // here.
            m_Path.Push(m_Current);
            m_Current = child;
            return true;
        }

        public bool StepOut()
        {
            // At the starting node this returns false and m_Current stays where it is.
            if (m_Path.Count == 0)
                return false;
            m_Current = m_Path.Pop();
            return true;
        }

        /// <summary>
        /// Reads an attribute of the current node.
        /// </summary>
        public bool GetAttributeValue<T>(string strAttribute, ref T value)
        {
            return Convert(GetAttribute(m_Current, strAttribute), ref value);
        }

        /// <summary>
        /// Reads an attribute of the named element: a child of the current node, else the first
        /// element of that name further down.
        /// </summary>
        public bool GetAttributeValue<T>(string strElement, string strAttribute, ref T value)
        {
            CXMLElement element = FindChild(m_Current, strElement);
            if (element == null)
                element = FindDescendant(m_Current, strElement);
            return Convert(GetAttribute(element, strAttribute), ref value);
        }

        private static CXMLElement FindChild(CXMLElement parent, string strName)
        {
            if (parent == null)
                return null;
            foreach (CXMLElement child in parent)
            {
                // Names match case-sensitively, and the first child with the name wins when
                // several share it.
                if (child.m_strElementName == strName)
                    return child;
            }
            return null;
        }

        private static CXMLElement FindDescendant(CXMLElement parent, string strName)
        {
            if (parent == null)
                return null;
            foreach (CXMLElement child in parent)
            {
                if (child.m_strElementName == strName)
                    return child;
                CXMLElement found = FindDescendant(child, strName);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static string GetAttribute(CXMLElement element, string strAttribute)
        {
            if (element == null)
                return null;
            foreach (StStringPair pair in element.m_arAttributes)
            {
                if (pair.m_strName == strAttribute)
                    return pair.m_strValue;
            }
            return null;
        }

        private static bool Convert<T>(string text, ref T value)
        {
            // Null means the element or the attribute was missing.
            if (text == null)
                return false;
            object result;
            if (!TryConvert(text, typeof(T), out result))
                return false;
            // Assigned only after a successful conversion, so a failure never overwrites the
            // caller's default.
            value = (T)result;
            return true;
        }

        private static bool TryConvert(string text, Type type, out object result)
        {
            result = null;
            try
            {
                if (type == typeof(string) || type == typeof(object))
                {
                    // Requesting object gives the raw, untrimmed text.
                    result = text;
                }
                else if (type == typeof(bool))
                {
                    string t = text.Trim();
                    // "1" and "0" are accepted as well as the text bool.Parse takes. Other text
                    // such as "yes" throws and gives false.
                    if (t == "1") result = true;
                    else if (t == "0") result = false;
                    else result = bool.Parse(t);
                }
                else if (type.IsEnum)
                {
                    // Enums are handled before the IConvertible branch, which would also catch
                    // them, so that names match in any case.
                    result = Enum.Parse(type, text.Trim(), true);
                }
                else if (type.IsArray)
                {
                    Type elementType = type.GetElementType();
                    // Empty parts are dropped, so "1, 2,,3" read as int[] gives {1, 2, 3}. An
                    // empty attribute gives a zero-length array and true, and one bad element
                    // fails the whole array.
                    string[] parts = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    Array array = Array.CreateInstance(elementType, parts.Length);
                    for (int i = 0; i < parts.Length; i++)
                    {
                        object item;
                        if (!TryConvert(parts[i].Trim(), elementType, out item))
                            return false;
                        array.SetValue(item, i);
                    }
                    result = array;
                }
                else if (typeof(IConvertible).IsAssignableFrom(type))
                {
                    // Invariant culture, so the text is read the same way whatever the machine's
                    // regional settings are.
                    result = System.Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
                }
                else
                {
                    // Falls back to the type's TypeConverter. A type with no converter from string
                    // throws, which the catch turns into false.
                    result = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception, including one from a nested array element, ends here. The
                // caller's value is then left untouched.
                return false;
            }
        }
    }
}
