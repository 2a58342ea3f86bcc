/*
 * Parses CrowdIn XLIFF on top of the default XLIFF parser. IsAcceptable checks a document before
 * the parser is built, and edited units move their target state from needs-translation to
 * translated.
 */
using Soltenor.Data.Formats.Xliff.Default;
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace Soltenor.Data.Formats.Xliff.Ibm
{
    internal class CrowdInXliffParser : XliffParser
    {
		internal CrowdInXliffParser(XElement xliff) : base(xliff) {}

		public static bool IsAcceptable(XElement xliff)
		{
			var toolAttributes =
				xliff
					.Elements(XliffNames.Default.File)
					.SelectMany((file) => file.Attributes("tool-id"), (file, tool) => new { file, tool })
					.Where((b) => String.Equals(b.tool.Value, "crowdin", StringComparison.OrdinalIgnoreCase))
					.Select((b) => b.tool);
			return toolAttributes.Any();
		}

		protected override void MarkTuModified(TuPosition tuPos)
		{
			base.MarkTuModified(tuPos);
			// Runs after the base marking, and any state other than needs-translation is left
			// unchanged.
			if (tuPos.Target.GetAttributeValue(XliffNames.Default.State) == "needs-translation")
			{
				tuPos.Target.SetAttributeValue(XliffNames.Default.State, "translated");
			}
		}

	}
}
