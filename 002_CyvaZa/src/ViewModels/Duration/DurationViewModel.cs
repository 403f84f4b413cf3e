/*
 * Pairs a numeric duration value with a title, and ToString returns the title as the text
 * representation.
 */
using System;

namespace CyvaZa.ViewModels.Duration
{
    public class DurationViewModel
    {
        public Double Value { get; set; }
        public string Title { get; set; }
        public override string ToString()
        {
            return Title;
        }
    }
}
