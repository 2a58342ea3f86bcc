/*
 * Holds attached properties that annotate segment-editor elements: a TagKind, highlight and
 * invalid flags, a hidden-formatting flag and a link to a related editor object. Only the
 * highlight and invalid flags react to changes. Both route to one callback, which hands the
 * element, if it is a Label, to the static RefreshTagBrushes delegate. That delegate is
 * process-wide shared state, so whatever code assigns it decides how labels are redrawn. Until it
 * is assigned, flag changes only store the value.
 */
using System.Windows;
using System.Windows.Controls;
using Soltenor.Core.Domain.Enums;

namespace Soltenor.Presentation.UI.AttachedProperties
{
    public class SegmentEditorAttached
    {
        /// <summary>
        /// Registered without metadata, so an unset TagKind reads back as the enum's default value,
        /// its zero member.
        /// </summary>
        public static readonly DependencyProperty TagKindProperty =
            DependencyProperty.RegisterAttached("TagKind",
                typeof(TagKind),
                typeof(SegmentEditorAttached));

        public static TagKind GetTagKind(DependencyObject obj)
        {
            return (TagKind)obj.GetValue(TagKindProperty);
        }

        public static void SetTagKind(DependencyObject obj, TagKind kind)
        {
            obj.SetValue(TagKindProperty, kind);
        }

        public static readonly DependencyProperty IsHighlightedProperty =
            DependencyProperty.RegisterAttached("IsHighlighted",
                typeof(bool),
                typeof(SegmentEditorAttached),
                new PropertyMetadata(false, OnTagVisualStateChanged));

        public static bool GetIsHighlighted(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsHighlightedProperty);
        }

        public static void SetIsHighlighted(DependencyObject obj, bool kind)
        {
            obj.SetValue(IsHighlightedProperty, kind);
        }

        public static readonly DependencyProperty IsInvalidProperty =
            DependencyProperty.RegisterAttached("IsInvalid",
                typeof(bool),
                typeof(SegmentEditorAttached),
                new PropertyMetadata(false, OnTagVisualStateChanged));

        public static bool GetIsInvalid(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsInvalidProperty);
        }

        public static void SetIsInvalid(DependencyObject obj, bool isInvalid)
        {
            obj.SetValue(IsInvalidProperty, isInvalid);
        }

        /// <summary>
        /// Public mutable static field with a single slot for the whole process. Assigning it
        /// replaces any earlier handler.
        /// </summary>
        public static System.Action<Label> RefreshTagBrushes;

        /// <summary>
        /// Fires on any change of IsHighlighted or IsInvalid, including a change back to false.
        /// Elements that are not a Label, and changes made while no delegate is assigned, are
        /// silently ignored.
        /// </summary>
        private static void OnTagVisualStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Label label && RefreshTagBrushes != null)
            {
                RefreshTagBrushes(label);
            }
        }

        /// <summary>
        /// Stored only, with no callback, so toggling it does not trigger a brush refresh.
        /// </summary>
        public static readonly DependencyProperty IsHiddenFormattingProperty =
            DependencyProperty.RegisterAttached("IsHiddenFormatting",
                typeof(bool),
                typeof(SegmentEditorAttached),
                new PropertyMetadata(false));

        public static bool GetIsHiddenFormatting(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsHiddenFormattingProperty);
        }

        public static void SetIsHiddenFormatting(DependencyObject obj, bool isHiddenFormatting)
        {
            obj.SetValue(IsHiddenFormattingProperty, isHiddenFormatting);
        }

        /// <summary>
        /// Typed as DependencyObject, so any element can be linked. No default is given, so it
        /// reads null until set.
        /// </summary>
        public static readonly DependencyProperty RelatedTuEditorProperty =
            DependencyProperty.RegisterAttached("RelatedTuEditor",
                typeof(DependencyObject),
                typeof(SegmentEditorAttached));

        public static DependencyObject GetRelatedTuEditor(DependencyObject obj)
        {
            return (DependencyObject)obj.GetValue(RelatedTuEditorProperty);
        }

        public static void SetRelatedTuEditor(DependencyObject obj, DependencyObject relatedTuEditor)
        {
            obj.SetValue(RelatedTuEditorProperty, relatedTuEditor);
        }
    }
}
