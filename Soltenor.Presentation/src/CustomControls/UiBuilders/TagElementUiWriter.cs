/*
 * Renders a tag as a Label inside an InlineUIContainer. The label's content is a horizontal
 * three-part panel: a left arrow or cap, a padded body holding the tag text, and a right arrow or
 * cap. SetTag builds a new label and adds it to the inline list, and WriteValue then fills its
 * body; BuildTagInlineUIContainer builds the same shape in one call. Both paths record the tag
 * kind, and optionally invalid and highlight flags, as attached properties. The borders are
 * painted on first load by UpdateTagBrushes, which the static constructor also registers as the
 * SegmentEditorAttached refresh hook.
 */
using Soltenor.Presentation.CustomControls.UiBuilders;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using JetBrains.Annotations;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;
using Soltenor.Presentation.UI.AttachedProperties;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    internal class TagElementUiWriter : ElementUiWriter
    {
        private Panel _childrenPanel;
        private Label _label;

        /// <summary>
        /// The static constructor runs before the type is first used, so the refresh hook is in
        /// place before any tag is built.
        /// </summary>
        static TagElementUiWriter()
        {
            SegmentEditorAttached.RefreshTagBrushes = UpdateTagBrushes;
        }

        /// <summary>
        /// Wraps the element so that both overloads share one construction path.
        /// </summary>
        public void SetTag([NotNull] TagSegmentElement tag)
        {
            SetTag(new TagCopyingObject(tag));
        }

        /// <summary>
        /// Creates a compact tag InlineUIContainer that uses the minimal tag template.
        /// </summary>
        internal static InlineUIContainer BuildTagInlineUIContainer(
            TagKind kind, string displayText, string tooltip,
            bool isInvalid, bool isHighlighted,
            System.Windows.Media.FontFamily fontFamily, double fontSize)
        {
            // This WrapPanel is left empty when displayText is null or empty, so that
            // UpdateTagBrushes inserts a placeholder into it.
            var textBlock = new WrapPanel();
            if (!string.IsNullOrEmpty(displayText))
            {
                textBlock.Children.Add(new System.Windows.Controls.TextBlock
                {
                    Text = displayText,
                    Background = Brushes.Transparent
                });
            }

            // Child order matters, because UpdateTagBrushes reads children 0, 1 and 2 as left,
            // body and right. The panel is fixed to LeftToRight so that this order holds whatever
            // the label's own direction is.
            var leftPart = new Border { Width = TagArrowBrushes.ArrowWidthValue };
            var textPart = new Border { Padding = new Thickness(2, 0, 2, 0), Child = textBlock };
            var rightPart = new Border { Width = TagArrowBrushes.ArrowWidthValue };

            var panel = new StackPanel { Orientation = Orientation.Horizontal, FlowDirection = FlowDirection.LeftToRight };
            panel.Children.Add(leftPart);
            panel.Children.Add(textPart);
            panel.Children.Add(rightPart);

            var label = new Label
            {
                Content = panel,
                Template = GetMinimalTagTemplate(),
                ToolTip = tooltip,
                FontSize = fontSize,
            };

            // A null fontFamily leaves the label's inherited family in place.
            if (fontFamily != null)
                label.FontFamily = fontFamily;

            SegmentEditorAttached.SetTagKind(label, kind);

            if (isInvalid)
                SegmentEditorAttached.SetIsInvalid(label, true);

            if (isHighlighted)
                SegmentEditorAttached.SetIsHighlighted(label, true);

            // FlowDirection may be RightToLeft due to BidiFlowDirectionConverter
            // (e.g. tags directly after RTL text). We handle this in UpdateTagBrushes.
            label.Loaded += OnTagLabelLoaded;

            return new InlineUIContainer(label) { BaselineAlignment = BaselineAlignment.Center };
        }

        /// <summary>
        /// Each call creates a new label and body panel, replacing those of the previous tag, and
        /// later WriteValue calls fill this new body. Tooltip example: Id "3" and LongText "bold"
        /// give "(3) bold", while an empty Id gives just the long text.
        /// </summary>
        public void SetTag([NotNull] TagCopyingObject tagCopying)
        {
            _childrenPanel = new WrapPanel();

            var leftPart = new Border { Width = TagArrowBrushes.ArrowWidthValue };
            var textPart = new Border { Padding = new Thickness(2, 0, 2, 0) };
            textPart.Child = _childrenPanel;

            var rightPart = new Border { Width = TagArrowBrushes.ArrowWidthValue };

            var labelContentPanel = new StackPanel { Orientation = Orientation.Horizontal, FlowDirection = FlowDirection.LeftToRight };
            labelContentPanel.Children.Add(leftPart);
            labelContentPanel.Children.Add(textPart);
            labelContentPanel.Children.Add(rightPart);

            _label = new Label
            {
                Content = labelContentPanel,
                Template = GetMinimalTagTemplate(),
                ToolTip = (String.IsNullOrEmpty(tagCopying.Id) ?  "" : string.Format("({0}) ", tagCopying.Id)) + tagCopying.LongText
            };

            SegmentEditorAttached.SetTagKind(_label, tagCopying.Kind);

            _label.Loaded += OnTagLabelLoaded;

            // The copied object is carried on the container's Tag property.
            _inlines.Add(new InlineUIContainer(_label) { Tag = tagCopying });
        }

        private static void OnTagLabelLoaded(object sender, RoutedEventArgs e)
        {
            // The handler unsubscribes at once, so brushes are painted only on the first Loaded.
            // Any later repaint needs a direct UpdateTagBrushes call.
            var label = (Label)sender;
            label.Loaded -= OnTagLabelLoaded;
            UpdateTagBrushes(label);
        }

        internal static void UpdateTagBrushes(Label label)
        {
            var panel = label.Content as StackPanel;
            // Labels without the three-part panel are ignored. Otherwise the first three children
            // are cast to Border without further checks.
            if (panel == null || panel.Children.Count < 3) return;

            var leftPart = (Border)panel.Children[0];
            var textPart = (Border)panel.Children[1];
            var rightPart = (Border)panel.Children[2];

            var kind = SegmentEditorAttached.GetTagKind(label);
            var isInvalid = SegmentEditorAttached.GetIsInvalid(label);
            var isHighlighted = SegmentEditorAttached.GetIsHighlighted(label);
            // After BidiFlowDirectionConverter, the tag may render in an RTL context
            // (e.g. directly after RTL text). Swap arrow shapes to match actual visual position.
            var isRtlContext = label.FlowDirection == FlowDirection.RightToLeft;

            // A non-positive font size falls back to 14 when sizing the arrow brushes.
            var fontSize = label.FontSize > 0 ? label.FontSize : 14;

            // In RTL context, the visually leftmost arrow is the "end" arrow, not the "start" arrow
            var leftIsStartArrow = isRtlContext ? kind == TagKind.End : kind == TagKind.Start;
            // Example: a Start tag in left-to-right text gets a left arrow and a right cap, and in
            // right-to-left text it gets a left cap and a right arrow. A Standalone tag gets caps
            // on both sides in either direction.
            var rightIsEndArrow = isRtlContext ? kind == TagKind.Start : kind == TagKind.End;

            // An empty body gets one placeholder character and loses its padding. Standalone tags
            // use a different character from start and end tags. Once added, the placeholder stops
            // this branch from running again for the same label.
            if (textPart.Child is System.Windows.Controls.Panel innerPanel && innerPanel.Children.Count == 0)
            {
                var symbol = kind == TagKind.Standalone ? "\u2004" : "\u202F";
                innerPanel.Children.Add(new System.Windows.Controls.TextBlock
                {
                    Text = symbol,
                    Background = Brushes.Transparent
                });
                textPart.Padding = new Thickness(0);
            }

            leftPart.Background = leftIsStartArrow
                ? TagArrowBrushes.GetLeftArrow(isInvalid, isHighlighted, fontSize)
                : TagArrowBrushes.GetLeftCap(isInvalid, isHighlighted, fontSize);

            textPart.Background = TagArrowBrushes.GetBody(isInvalid, isHighlighted, fontSize);

            rightPart.Background = rightIsEndArrow
                ? TagArrowBrushes.GetRightArrow(isInvalid, isHighlighted, fontSize)
                : TagArrowBrushes.GetRightCap(isInvalid, isHighlighted, fontSize);
        }

        /// <summary>
        /// After Clear, WriteValue needs a new SetTag first, since it writes into _childrenPanel.
        /// _label is left as it is.
        /// </summary>
        public override void Clear()
        {
            _childrenPanel = null;
            base.Clear();
        }

        protected override void WriteValue(string value, bool isHighlighted)
        {
            // Line breaks become spaces so the tag stays on one line. The \r\n pair is replaced
            // first, so "a\r\nb" becomes "a b" with one space rather than two.
            var text = value.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
            var textBlock = new System.Windows.Controls.TextBlock
            {
                Text = text,
                Background = Brushes.Transparent
            };

            _childrenPanel.Children.Add(textBlock);

            // Highlighting is set on the whole label rather than on the single text block, and it
            // stays set for later values written to the same tag.
            if (isHighlighted)
            {
                SegmentEditorAttached.SetIsHighlighted(_label, true);
            }
        }
    }
}
