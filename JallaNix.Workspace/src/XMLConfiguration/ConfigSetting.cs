using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace JallaNix.XMLConfiguration
{
    /// <summary>
    /// One element of an Xmlconfig. Children are reached by a path such as "a/b", made as they
    /// are asked for; a last part ending in "##", such as "a/b##", always appends a new child.
    /// </summary>
    public class ConfigSetting
    {
        private XmlElement _element;

        internal ConfigSetting(XmlElement element)
        {
            _element = element;
        }

        /// <summary>
        /// The child at the path, made when missing. On the root a path may begin with the root's
        /// own name, which stands for the root itself.
        /// </summary>
        public ConfigSetting this[string path]
        {
            get
            {
                XmlElement current = _element;
                string[] names = path.Split('/');
                for (int i = 0; i < names.Length; i++)
                {
                    string name = names[i];
                    if (name == "" || (i == 0 && name == current.Name && current == current.OwnerDocument.DocumentElement))
                    {
                        continue;
                    }
                    XmlElement child = null;
                    if (name.EndsWith("##"))
                    {
                        name = name.Substring(0, name.Length - 2);
                    }
                    else
                    {
                        child = current[name];
                    }
                    if (child == null)
                    {
                        child = (XmlElement)current.AppendChild(current.OwnerDocument.CreateElement(name));
                    }
                    current = child;
                }
                return new ConfigSetting(current);
            }
        }

        public string Name
        {
            get { return _element.Name; }
        }

        /// <summary>
        /// The element's text; "" when it has none.
        /// </summary>
        public string Value
        {
            get { return _element.InnerText; }
            set { _element.InnerText = value; }
        }

        /// <summary>
        /// False when empty; other text that is not a boolean throws FormatException.
        /// </summary>
        public bool BoolValue
        {
            get { return Value == "" ? false : bool.Parse(Value); }
            set { Value = value.ToString(); }
        }

        /// <summary>
        /// 0 when empty; other text that is not a whole number throws FormatException.
        /// </summary>
        public int IntValue
        {
            get { return Value == "" ? 0 : int.Parse(Value, CultureInfo.InvariantCulture); }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// 0 when empty; other text that is not a number throws FormatException.
        /// </summary>
        public double DoubleValue
        {
            get { return Value == "" ? 0 : double.Parse(Value, CultureInfo.InvariantCulture); }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The value as a whole number, or the default when it is empty or not a number.
        /// </summary>
        public int ValueToInt(int defaultValue)
        {
            int result;
            return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        /// <summary>
        /// The value as a number, or the default when it is empty or not a number.
        /// </summary>
        public double ValueToDouble(double defaultValue)
        {
            double result;
            return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        /// <summary>
        /// The value, or the default when it is empty.
        /// </summary>
        public string StringValue(string defaultValue)
        {
            return Value == "" ? defaultValue : Value;
        }

        /// <summary>
        /// The direct children of that name, in document order.
        /// </summary>
        public List<ConfigSetting> GetNamedChildren(string name)
        {
            List<ConfigSetting> children = new List<ConfigSetting>();
            foreach (XmlNode node in _element.ChildNodes)
            {
                if (node is XmlElement && node.Name == name)
                {
                    children.Add(new ConfigSetting((XmlElement)node));
                }
            }
            return children;
        }

        public void RemoveChildren()
        {
            _element.RemoveAll();
        }

        /// <summary>
        /// The attribute's value; "" when it is missing.
        /// </summary>
        public string GetAttributeValue(string name)
        {
            return _element.GetAttribute(name);
        }

        public void SetAttributeValue(string name, string value)
        {
            _element.SetAttribute(name, value);
        }

        /// <summary>
        /// Removes the empty elements below this one; returns true when this one is empty too.
        /// </summary>
        internal bool Clean()
        {
            foreach (XmlNode node in new List<XmlNode>(_element.ChildNodes.Cast<XmlNode>()))
            {
                if (node is XmlElement && new ConfigSetting((XmlElement)node).Clean())
                {
                    _element.RemoveChild(node);
                }
            }
            return _element.InnerText == "" && !_element.HasAttributes && _element.SelectSingleNode("*") == null;
        }
    }
}
