/*
 * Wraps plain text as a copying object through the base constructor.
 */
using System;

namespace Soltenor.Presentation.CustomControls
{
    [Serializable]
    public class TextCopyingObject : CopyingObject
    {
        public TextCopyingObject(string text) : base(text)
        {
        }
    }
}
