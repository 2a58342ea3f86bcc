/*
 * Models segment content as a list of elements: plain text elements that can be edited, and tag
 * elements that cannot. SegmentElementFactory picks the tag class. Ids starting with "lock" give
 * value tags holding the lock text, the short texts br, hs, tab and nbhy give value tags holding a
 * matching character, the Word-style and reference overloads give their own subclasses, and
 * anything else gives a plain tag. A tag's displayed text depends on a tag mode read from
 * application settings. All types are data contracts, and tags are cloned through a JSON round
 * trip.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Soltenor.Core.Domain.Enums;
using Soltenor.Server.Contracts.Utilities;

namespace Soltenor.Core.Segments
{
    public static class SegmentElementFactory
    {
        public static TagSegmentElement CreateTag(string shortText, string longText, string rawText,
            TagKind kind)
        {
            // The id is empty here, so the lock branch below is never taken through this overload.
            return CreateTag(string.Empty, shortText, longText, rawText, kind);
        }

        public static TagSegmentElement CreateTag(string id, string shortText, string longText, string rawText,
            TagKind kind)
        {
            // The lock check runs before the dictionary lookup. Its value is the lock content with
            // inner tags replaced by spaces, and its alternative value is the full long text.
            if (id.StartsWith("lock"))
            {
                var lockContent = ExtractLockContent(longText);
                return new ValueTagSegmentElement(id, shortText, longText, rawText, kind,
                    lockContent, longText);
            }
            // A null short text is looked up as an empty string, which is not a key, so it gives a
            // plain tag.
            if (!_tagValueDictionary.ContainsKey(shortText ?? string.Empty))
            {
                return new TagSegmentElement(id, shortText, longText, rawText, kind);
            }
            // The alternative value is the same marker the ValueTagSegmentElement constructor uses
            // by default.
            return new ValueTagSegmentElement(id, shortText, longText, rawText, kind,
                _tagValueDictionary[shortText], "\uFDD0");
        }

        /// <summary>
        /// Inner tags become spaces here but are removed entirely in ExtractLockText. For example,
        /// "&lt;Lock&gt;a&lt;b/&gt;c&lt;/Lock&gt;" gives "a c" here and "ac" there.
        /// </summary>
        private static string ExtractLockContent(string longText)
        {
            return ExtractLockContent(longText, " ");
        }

        /// <summary>
        /// Extracts the text between the first "{@lt;Lock@gt;" and the last "{@lt;/Lock@gt;".
        /// </summary>
        public static string ExtractLockText(string longText)
        {
            return ExtractLockContent(longText, string.Empty);
        }

        /// <summary>
        /// Takes the first opening marker and the last closing marker, so nested locks are kept
        /// whole. The result is empty when either marker is missing or the closing one comes first.
        /// For example, in "x&lt;Lock&gt;AB&lt;/Lock&gt;" the start is 1+6=7 and the end is 9,
        /// giving "AB".
        /// </summary>
        private static string ExtractLockContent(string longText, string tagReplacement)
        {
            if (string.IsNullOrEmpty(longText))
            {
                return string.Empty;
            }

            var lockStart = longText.IndexOf("<Lock>", StringComparison.Ordinal);
            var lockEnd = longText.LastIndexOf("</Lock>", StringComparison.Ordinal);

            if (lockStart >= 0 && lockEnd > lockStart)
            {
                lockStart += "<Lock>".Length;
                var lockContent = longText.Substring(lockStart, lockEnd - lockStart);

                return XmlTagsRegex.Replace(lockContent, tagReplacement);
            }
            return string.Empty;
        }

        /// <summary>
        /// Maps tag short texts to a line break, a no-break space, a tab and a non-breaking hyphen.
        /// Keys are matched case-sensitively.
        /// </summary>
        private static readonly Dictionary<string, string> _tagValueDictionary = new Dictionary<string, string>
        {
            //https://codeplexarchive.org/codeplex/sites/default/files/releases/20060122-000847/SDLP308B-2ndSP-WIP20.pdf
            {"br", Environment.NewLine},
            {"hs", '\u00A0'.ToString()},
            {"tab", "\t"},
            {"nbhy", '‑'.ToString()},
        };

        /// <summary>
        /// Matches each &lt;...&gt; span up to the first '&gt;', one tag at a time.
        /// </summary>
        private static readonly Regex XmlTagsRegex = new Regex("<[^>]+>", RegexOptions.Compiled);

        /// <summary>
        /// Differs from the four-argument overload only by styleId; it always builds a Word tag
        /// with an empty id.
        /// </summary>
        public static TagSegmentElement CreateTag(string shortText, string longText, string rawText,
            TagKind kind, string styleId)
        {
            return new WordTagSegmentElement(shortText, longText, rawText, kind, styleId);
        }

        public static TagSegmentElement CreateTag(string id, string shortText, string longText, string rawText,
            TagKind kind, XElement element, string dataValue)
        {
            return new TagReferenceSegmentElement(id, shortText, longText, rawText, kind, element, dataValue);
        }

        public static TextSegmentElement CreateText(string text)
        {
            return new TextSegmentElement(text);
        }
    }

    [DataContract]
    [KnownType(typeof(TextSegmentElement))]
    [KnownType(typeof(TagSegmentElement))]
    [KnownType(typeof(TagReferenceSegmentElement))]
    [KnownType(typeof(ValueTagSegmentElement))]
    [KnownType(typeof(WordTagSegmentElement))]
    [KnownType(typeof(CommentTagSegmentElement))]
    public abstract class SegmentElement
    {

        public abstract string Text { get; }

        public virtual string GetText(TagMode mode)
        {
            return Text;
        }

        /// <summary>
        /// Tags override this to copy their long text whatever the display mode.
        /// </summary>
        public virtual string CopyingText => Text;
        public abstract bool CanChangeText { get; }

        /// <summary>
        /// Elements whose CanChangeText is false, which includes every tag, are left unchanged
        /// instead of throwing.
        /// </summary>
        public void ChangeText(string text)
        {
            if (CanChangeText)
                ChangeInlineText(text);
        }

        protected abstract void ChangeInlineText(string text);
        public abstract SegmentElement Clone();
    }
    [DataContract]
    public sealed class TextSegmentElement : SegmentElement
    {
        [DataMember]
        public string InlineText { get; set; }
        public override string Text => InlineText;

        public TextSegmentElement(string text)
        {
            // Null is stored as an empty string, both here and in ChangeInlineText, so Text is
            // never null.
            InlineText = text ?? string.Empty;
        }

        public override bool CanChangeText => true;

        protected override void ChangeInlineText(string text)
        {
            InlineText = text ?? string.Empty;
        }

        public override SegmentElement Clone()
        {
            return new TextSegmentElement(InlineText);
        }
    }

    [DataContract]
    public class TagSegmentElement : SegmentElement
    {
        [DataMember]
        public string Id { get; private set; }
        [DataMember]
        public TagKind Kind { get; private set; }
        [DataMember]
        public string RawText { get; private set; }
        [DataMember]
        public string LongText { get; private set; }
        [DataMember]
        public string ShortText { get; private set; }

        [DataMember]
        public string SpecialText { get; private set; }

        /// <summary>
        /// Read each time Text is evaluated, so a change to the setting affects existing tags.
        /// </summary>
        protected virtual TagMode TagMode => (TagMode)Properties.Settings.Default.TagMode;


        public override string Text => GetText(TagMode);

        public TagSegmentElement(string id, string text, string longText, string rawText,
             TagKind kind)
        {
            ShortText = text ?? string.Empty;
            LongText = longText;
            RawText = rawText;
            Id = id ?? string.Empty;
            Kind = kind;
            SpecialText = CreateSpecialText();
        }
        /// <summary>
        /// In Short mode a tag contributes no text. Long, Special and ID return the matching field,
        /// with "No ID" when the id is empty, and any other mode value falls back to ShortText.
        /// </summary>
        public override string GetText(TagMode mode)
        {
            switch (mode)
            {
                case TagMode.Long:
                    return LongText;
                case TagMode.Short:
                    return string.Empty;
                case TagMode.Special:
                    return SpecialText;
                case TagMode.ID:
                    if (string.IsNullOrEmpty(Id))
                        return "No ID";
                    return Id;
                default:
                    return ShortText;
            }
        }

        public override string CopyingText => LongText;

        public override bool CanChangeText => false;

        protected override void ChangeInlineText(string text)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Braces are added only when missing. For example, "b" of kind End gives "&lt;/b&gt;",
        /// "br" of kind Standalone gives "&lt;br /&gt;", and "&lt;x&gt;" stays "&lt;x&gt;". The
        /// result is computed once in the constructor.
        /// </summary>
        private string CreateSpecialText()
        {
            string leftBrace = ShortText.StartsWith("<") ? string.Empty : Kind == TagKind.End ? "</" : "<";
            string rightBrace = ShortText.EndsWith(">") ? string.Empty : Kind == TagKind.Standalone ? " />" : ">";
            return string.Format("{0}{1}{2}", leftBrace, ShortText, rightBrace);
        }

        public override SegmentElement Clone()
        {
            // Serializing with the runtime type means a subclass is cloned as that subclass.
            return (TagSegmentElement)JsonUtility.Deserialized(JsonUtility.Serialized(this), GetType());
        }
    }
    [DataContract]
    public class TagReferenceSegmentElement : TagSegmentElement
    {
        [DataMember]
        public string DataValue { get; private set; }
        [DataMember]
        public XElement Element { get; private set; }

        public TagReferenceSegmentElement(string id, string shortText, string text, string rawText, TagKind kind,
            XElement element, string dataValue)
               : base(id, shortText, text, rawText, kind)
        {
            Element = element;
            this.DataValue = dataValue;
        }
    }

    [DataContract]
    public class ValueTagSegmentElement : TagSegmentElement
    {
        [DataMember]
        public string Value { get; protected set; }

        [DataMember]
        public string AlternativeValue { get; protected set; }

        public ValueTagSegmentElement(string id, string text, string longText, string rawText, TagKind kind, string value,
            string alternativeValue = "\uFDD0")
            : base(id, text, longText, rawText, kind)
        {
            Value = value;
            AlternativeValue = alternativeValue;
        }
    }

    [DataContract]
    public class CommentTagSegmentElement : TagSegmentElement
    {
        public CommentTagSegmentElement(string id, string text, string longText, string rawText,
            TagKind kind)
            : base(id, text, longText, rawText, kind)
        {
        }
    }

    [DataContract]
    public class WordTagSegmentElement : TagSegmentElement
    {
        [DataMember]
        public string StyleId { get; private set; }

        /// <summary>
        /// The id is always empty, so in ID mode these tags show "No ID".
        /// </summary>
        public WordTagSegmentElement(string shortText, string detailedText, string rawText, TagKind tagKind, string styleId)
            : base(string.Empty, shortText, detailedText, rawText, tagKind)
        {
            StyleId = styleId;
        }
    }
}
