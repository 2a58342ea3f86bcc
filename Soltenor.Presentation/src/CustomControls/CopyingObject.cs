/*
 * Serializable abstract base that holds a text and a copy text; the text constructor sets both to
 * the same string, and the parameterless one leaves both null.
 */
using System;

namespace Soltenor.Presentation.CustomControls
{
    [Serializable]
    public abstract class CopyingObject
    {
        public string Text { get; protected set; }
        public string CopyingText { get; protected set; }

        protected CopyingObject(string text)
        {
            Text = text;
            CopyingText = Text;
        }

        protected CopyingObject()
        {
        }
    }
}
