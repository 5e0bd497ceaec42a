/*
 * Keeps the keywording of a file as a short name plus an ordered list of named values, and moves
 * it to and from XML. The collection looks up a name case-insensitively and uses the first match,
 * so `SetPropertyValue` updates that entry or appends a new one. `FromFile` reads every value back
 * as a string, so a non-string value set before `Save` comes back as its text form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// A keywording property (field name and value).
    /// </summary>
    public class KeywordingProperty
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// Properties in file order; names are compared ignoring case.
    /// </summary>
    public class KeywordingPropertyCollection : List<KeywordingProperty>
    {
        public object GetPropertyValue(string name, object defaultValue)
        {
            // Returns `defaultValue` only when no name matches; a matching property whose value is
            // null returns null.
            KeywordingProperty p = Find(name);
            return p != null ? p.Value : defaultValue;
        }

        /// <summary>
        /// Overwrites the value of an existing property, else appends it.
        /// </summary>
        public void SetPropertyValue(string name, object value)
        {
            // If a loaded file holds the same name twice, only the first entry is changed and the
            // later one stays unchanged.
            KeywordingProperty p = Find(name);
            if (p == null)
                Add(new KeywordingProperty { Name = name, Value = value });
            else
                p.Value = value;
        }

        private KeywordingProperty Find(string name)
        {
            // Ignoring case, "Betreff" and "BETREFF" match the same entry.
            return this.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Keywording of a postbox file, saved as the XML file "&lt;file&gt;.kwpb":
    /// &lt;KeywordingPropertyBag ShortName="..."&gt;&lt;Property Name="..." Value="..."/&gt;...
    /// </summary>
    public class KeywordingPropertyBag
    {
        public string ShortName { get; set; }

        public KeywordingPropertyCollection Properties { get; } = new KeywordingPropertyCollection();

        public static KeywordingPropertyBag FromFile(string fileName)
        {
            XElement root = XDocument.Load(fileName).Root;
            KeywordingPropertyBag bag = new KeywordingPropertyBag();
            // A missing attribute casts to null, so `ShortName`, `Name` or `Value` can be null
            // after loading.
            bag.ShortName = (string)root.Attribute("ShortName");
            foreach (XElement e in root.Elements("Property"))
                bag.Properties.Add(new KeywordingProperty { Name = (string)e.Attribute("Name"), Value = (string)e.Attribute("Value") });
            return bag;
        }

        public void Save(string fileName)
        {
            XElement root = new XElement("KeywordingPropertyBag");
            // Leaving out a null `ShortName` lets a save/load round trip keep it null.
            if (ShortName != null)
                root.SetAttributeValue("ShortName", ShortName);
            foreach (KeywordingProperty p in Properties)
                root.Add(new XElement("Property", new XAttribute("Name", p.Name ?? string.Empty), new XAttribute("Value", Convert.ToString(p.Value) ?? string.Empty)));
            new XDocument(root).Save(fileName);
        }
    }
}
