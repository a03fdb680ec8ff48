// Stand-in for Mono.Android (Android host): Android.Text (input types, editable text, watcher events).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        TextVariationUri = 16,
        TextFlagMultiLine = 131072,
        TextFlagCapSentences = 16384,
        TextFlagNoSuggestions = 524288
    }

    /// <summary>
    /// Declares only Append(string) and Clear; Android's IEditable also has Insert, Delete, Replace
    /// and further Append overloads.
    /// </summary>
    public interface IEditable : Java.Lang.ICharSequence
    {
        IEditable Append(string text);

        void Clear();
    }

    /// <summary>The text of an EditText; changing it changes the view's text.</summary>
    internal sealed class Editable : Java.Lang.Object, IEditable
    {
        private readonly Android.Widget.TextView _owner;

        internal Editable(Android.Widget.TextView owner)
        {
            _owner = owner;
        }

        public int Length() => _owner.Text?.Length ?? 0;

        public IEditable Append(string text)
        {
            _owner.Text += text;
            return this;
        }

        public void Clear() => _owner.Text = string.Empty;

        public override string ToString() => _owner.Text;
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }
}
