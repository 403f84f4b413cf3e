/*
 * Appends XML paragraph content to a FormattedString as spans and returns that same string.
 * AddItem recurses through elements and passes bold or italic down to nested text. It starts each
 * item element on a bullet line, skips comments, and collapses whitespace runs in text to single
 * spaces.
 */
using System.Text.RegularExpressions;
using System.Xml;
using CyvaZa.entity;
using Xamarin.Forms;

namespace CyvaZa.util
{
    public class XmlTextBuilder
    {
        public FormattedString XTB_TextOrElement(paraResources para, FormattedString fs)
        {
            if (para?.paraText == null)
                return fs;
            // A newline span separates this paragraph from text already in fs; the first paragraph
            // gets none.
            if (fs.Spans.Count > 0)
                fs.Spans.Add(new Span { Text = "\n" });
            foreach (var item in para.paraText)
                AddItem(item, fs);
            return fs;
        }

        public FormattedString XTB_Sentence(object insertionPoint, FormattedString fs)
        {
            AddItem(insertionPoint, fs);
            return fs;
        }

        void AddItem(object item, FormattedString fs, FontAttributes attributes = FontAttributes.None)
        {
            if (item is XmlElement element)
            {
                if (element.Name == "item")
                    fs.Spans.Add(new Span { Text = "\n• " });
                var emphasis = element.GetAttribute("emphasis-type");
                // Attributes are combined and passed by value, so emphasis reaches only this
                // element's descendants; italic inside bold gives Bold | Italic.
                if (emphasis == "bold")
                    attributes |= FontAttributes.Bold;
                else if (emphasis == "italic")
                    attributes |= FontAttributes.Italic;
                foreach (XmlNode child in element.ChildNodes)
                {
                    if (child is XmlElement)
                        AddItem(child, fs, attributes);
                    else if (child is XmlCharacterData && !(child is XmlComment))
                        AddItem(child.Value, fs, attributes);
                }
            }
            else if (item != null)
            {
                fs.Spans.Add(new Span { Text = Clean(item.ToString()), FontAttributes = attributes });
            }
        }

        static string Clean(string text)
        {
            // "a\n  b" becomes "a b", and null gives an empty string.
            return Regex.Replace(text ?? "", @"\s+", " ");
        }
    }
}
