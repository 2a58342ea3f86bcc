/*
 * Copies a translation unit view model to the clipboard, optionally with extra key-value content.
 */
using System.Collections.Generic;
using Soltenor.Core.Segments;

namespace Soltenor.Presentation.UI.Services.Interfaces
{
    public interface IClipboardService
    {
        void Copy(TuViewModel tu);

        void Copy(List<KeyValuePair<string, string>> content, TuViewModel tu);
    }
}
