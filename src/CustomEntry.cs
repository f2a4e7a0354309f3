/*
 * This entry validates each edit by putting back the previous text when the new text is too long,
 * or, in numeric mode, fails to parse as an int or falls outside MinValue to MaxValue.
 */
using System;
using Xamarin.Forms;

namespace WelteRix
{
    public class CustomEntry : Entry
    {
        public int MaxLength { get; set; }

        public bool IsNumeric { get; set; }

        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        public CustomEntry()
        {
            IsNumeric = false;
            MaxLength = int.MaxValue;
            MinValue = int.MinValue;
            MaxValue = int.MaxValue;
            TextChanged += OnTextChanged;
        }

        public void OnTextChanged(Object sender, TextChangedEventArgs e)
        {
            Entry element = sender as Entry;
            // Empty or whitespace-only input clears the field instead of reverting it.
            if (String.IsNullOrWhiteSpace(e.NewTextValue))
            {
                element.Text = String.Empty;
                return;
            }
            if (IsNumeric)
            {
                if (!(int.TryParse(e.NewTextValue, out int value)))
                {
                    element.Text = e.OldTextValue;
                    return;
                }
                else if (value > MaxValue || value < MinValue)
                {
                    element.Text = e.OldTextValue;
                }
            }
            if (e.NewTextValue.Length > MaxLength)
                element.Text = e.OldTextValue;
        }
    }
}
