/*
 * Base class for the on-screen writers. It stores the hidden-formatting flag that the factory
 * sets, and it drops null or empty values before WriteValue, so subclasses never receive an empty
 * string.
 */
using Soltenor.Presentation.CustomControls.UiBuilders;
using System;
using JetBrains.Annotations;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    internal abstract class ElementUiWriter : ElementWriter
    {
        protected bool _showHiddenFormatting;

        public void SetFormattingMode(bool showHiddenFormatting)
        {
            _showHiddenFormatting = showHiddenFormatting;
        }

        public override void Write(String value, bool isHighlighted)
        {
            if (!string.IsNullOrEmpty((value)))
            {
                WriteValue(value, isHighlighted);
            }
        }
    }
}
