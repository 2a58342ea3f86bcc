/*
 * Holds a tag segment's kind, id and display and copy texts as a serializable copying object. It
 * is built either from a domain tag element or from an editor container whose Tag already holds
 * such an object. The element constructor also stores the element's runtime type name and its JSON
 * form.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;
using Soltenor.Server.Contracts.Utilities;

namespace Soltenor.Presentation.CustomControls
{
    [Serializable]
    public class TagCopyingObject : CopyingObject
    {
        public TagKind Kind { get; set; }

        public string ShortText { get; set; }

        public string LongText { get; set; }

        public string TagType { get; set; }

        public string Id { get; set; }

        public string TagFullInfo { get; set; }

        public TagCopyingObject(InlineUIContainer container)
        {
            // The container must hold a Label, and its Tag must be a TagCopyingObject; otherwise
            // an exception is thrown.
            if (!(container.Child is Label))
            {
                throw new Exception("Inccorect tag segment structure in segment editor");
            }

            var tco = container.Tag as TagCopyingObject;
            if (tco == null)
            {
                throw new Exception("Tag copying object is missed for tag segment in segment editor");
            }

            Kind = tco.Kind;
            ShortText = tco.ShortText;
            Text = tco.Text;
            LongText = tco.LongText;
            CopyingText = tco.CopyingText;
            TagType = tco.TagType;
            TagFullInfo = tco.TagFullInfo;
            Id = tco.Id;
        }

        public TagCopyingObject(TagSegmentElement tag)
        {
            Kind = tag.Kind;
            ShortText = tag.ShortText;
            Text = tag.Text;
            LongText = tag.LongText;
            CopyingText = tag.CopyingText;
            // Records the concrete runtime subtype, not the declared TagSegmentElement type.
            TagType = tag.GetType().AssemblyQualifiedName;
            TagFullInfo = JsonUtility.SerializedToString(tag);
            Id = tag.Id;
        }

        /// <summary>
        /// Skips the type name and JSON, so TagType and TagFullInfo stay null; the bool only
        /// selects this overload.
        /// </summary>
        internal TagCopyingObject(TagSegmentElement tag, bool lightweight)
        {
            Kind = tag.Kind;
            ShortText = tag.ShortText;
            Text = tag.Text;
            LongText = tag.LongText;
            CopyingText = tag.CopyingText;
            Id = tag.Id;
        }
    }
}
