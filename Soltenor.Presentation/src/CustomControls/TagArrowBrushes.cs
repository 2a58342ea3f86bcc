/*
 * Builds and caches fifteen frozen DrawingBrush objects that paint the pieces of a tag shape: a
 * left arrow, a right arrow, a left cap, a right cap and a body. Each piece comes in three states:
 * normal, invalid and highlighted. Every public getter first calls EnsureInitialized with the
 * requested font size, which rebuilds all fifteen brushes whenever that size differs from the
 * cached one, then picks a brush by state. Each rebuild creates the shape geometries once and
 * shares them across the three fills. All brushes use Stretch.None and one shared frozen downward
 * transform.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Soltenor.Presentation.CustomControls
{
    /// <summary>
    /// Pre-computed DrawingBrush resources for tag arrow shapes and body.
    /// Brushes are frozen and initialized lazily on first access,
    /// and re-created when a different font size is requested.
    /// </summary>
    public static class TagArrowBrushes
    {
        /// <summary>
        /// Starts at 0, so the first call with any other size builds the brushes; afterwards it
        /// holds the size the current brushes were built for.
        /// </summary>
        private static double _cachedFontSize;

        /// <summary>
        /// Each state group holds the same five pieces, and EnsureInitialized replaces all three
        /// groups together.
        /// </summary>
        private static DrawingBrush _normalLeft, _normalRight, _normalBody,
                                     _normalLeftCap, _normalRightCap;
        private static DrawingBrush _invalidLeft, _invalidRight, _invalidBody,
                                     _invalidLeftCap, _invalidRightCap;
        private static DrawingBrush _highlightedLeft, _highlightedRight, _highlightedBody,
                                     _highlightedLeftCap, _highlightedRightCap;

        /// <summary>
        /// One frozen transform is reused by every brush that CreateBrush and CreateBodyBrush
        /// produce.
        /// </summary>
        private static readonly TranslateTransform VerticalOffset = CreateOffset();

        // ---- public API ----

        public static DrawingBrush GetBody(bool isInvalid, bool isHighlighted, double fontSize)
        {
            EnsureInitialized(fontSize);
            // Highlighting takes precedence, so a tag that is both invalid and highlighted gets
            // the highlighted brush; the other getters follow the same rule.
            if (isHighlighted) return _highlightedBody;
            return isInvalid ? _invalidBody : _normalBody;
        }

        public static DrawingBrush GetLeftArrow(bool isInvalid, bool isHighlighted, double fontSize)
        {
            EnsureInitialized(fontSize);
            if (isHighlighted) return _highlightedLeft;
            return isInvalid ? _invalidLeft : _normalLeft;
        }

        public static DrawingBrush GetRightArrow(bool isInvalid, bool isHighlighted, double fontSize)
        {
            EnsureInitialized(fontSize);
            if (isHighlighted) return _highlightedRight;
            return isInvalid ? _invalidRight : _normalRight;
        }

        public static DrawingBrush GetLeftCap(bool isInvalid, bool isHighlighted, double fontSize)
        {
            EnsureInitialized(fontSize);
            if (isHighlighted) return _highlightedLeftCap;
            return isInvalid ? _invalidLeftCap : _normalLeftCap;
        }

        public static DrawingBrush GetRightCap(bool isInvalid, bool isHighlighted, double fontSize)
        {
            EnsureInitialized(fontSize);
            if (isHighlighted) return _highlightedRightCap;
            return isInvalid ? _invalidRightCap : _normalRightCap;
        }

        private static void EnsureInitialized(double fontSize)
        {
            // Uses exact double equality: requesting 12 twice reuses the brushes, while 12 then 13
            // rebuilds all fifteen.
            if (_cachedFontSize == fontSize) return;

            // Needs a running Application, and FindResource throws if any of the three keys cannot
            // be found.
            var appRes = Application.Current;
            var normalFill = (Brush)appRes.FindResource("TagBackground");
            var invalidFill = (Brush)appRes.FindResource("InvalidTagBackground");
            var highlightFill = (Brush)appRes.FindResource("SegmentHighlighted");

            // Shape height is the font size plus two units; for example, a font size of 12 gives
            // 14.
            var height = fontSize + 2;

            // These geometries are frozen, so each one can safely back a brush in all three
            // states.
            var leftGeo = CreateArrowGeometry(pointsLeft: true, height);
            var rightGeo = CreateArrowGeometry(pointsLeft: false, height);
            var leftCapGeo = CreateCapGeometry(isLeft: true, height);
            var rightCapGeo = CreateCapGeometry(isLeft: false, height);

            // With Stretch.None, AlignmentX.Right pins the left-side shapes against the right edge
            // of the painted area, and AlignmentX.Left does the mirror for right-side shapes.
            _normalLeft     = CreateBrush(leftGeo, normalFill, AlignmentX.Right);
            _normalRight    = CreateBrush(rightGeo, normalFill, AlignmentX.Left);
            _normalLeftCap  = CreateBrush(leftCapGeo, normalFill, AlignmentX.Right);
            _normalRightCap = CreateBrush(rightCapGeo, normalFill, AlignmentX.Left);
            _normalBody     = CreateBodyBrush(normalFill, height);

            _invalidLeft     = CreateBrush(leftGeo, invalidFill, AlignmentX.Right);
            _invalidRight    = CreateBrush(rightGeo, invalidFill, AlignmentX.Left);
            _invalidLeftCap  = CreateBrush(leftCapGeo, invalidFill, AlignmentX.Right);
            _invalidRightCap = CreateBrush(rightCapGeo, invalidFill, AlignmentX.Left);
            _invalidBody     = CreateBodyBrush(invalidFill, height);

            _highlightedLeft     = CreateBrush(leftGeo, highlightFill, AlignmentX.Right);
            _highlightedRight    = CreateBrush(rightGeo, highlightFill, AlignmentX.Left);
            _highlightedLeftCap  = CreateBrush(leftCapGeo, highlightFill, AlignmentX.Right);
            _highlightedRightCap = CreateBrush(rightCapGeo, highlightFill, AlignmentX.Left);
            _highlightedBody     = CreateBodyBrush(highlightFill, height);

            // Stored only after every brush is built, so if a resource lookup throws, the next
            // call tries again.
            _cachedFontSize = fontSize;
        }

        /// <summary>
        /// Creates the arrow geometry with rounded base and tip corners.
        /// </summary>
        private static Geometry CreateArrowGeometry(bool pointsLeft, double height)
        {
            const double arrowWidth = ArrowWidth;
            var h2 = height / 2;

            // Normalize the rounded tip edge direction
            var cornerLen = Math.Sqrt(arrowWidth * arrowWidth + h2 * h2);
            // (nx, ny) is the unit-length size of the slanted edge, which spans arrowWidth across
            // and h2 down. For height 14: h2 = 7, cornerLen = sqrt(74) ≈ 8.60, so nx ≈ 0.581 and
            // ny ≈ 0.814. Multiplying by r or tipR moves that distance along the slant.
            var nx = arrowWidth / cornerLen;
            var ny = h2 / cornerLen;

            // Each rounded corner is a quadratic curve whose control point is the sharp corner
            // itself; the curve starts r along one edge and ends r along the other.
            const double r = 2;        // base corner radius (independent of arrow width)
            const double tipR = TipCornerInset;   // tip corner radius

            PathFigure figure;
            if (pointsLeft)
            {
                // Left arrow for height 14: starts at (5,2) on the flat base, curves through the
                // (5,0) corner onto the slant, and runs to just before the tip at (0,7). It then
                // curves around the tip, returns along the lower slant, and curves through (5,14)
                // to (5,12). The figure is closed back to its start.
                figure = new PathFigure(
                    new Point(arrowWidth, r),
                    new PathSegment[]
                    {
                        new QuadraticBezierSegment(new Point(arrowWidth, 0), new Point(arrowWidth - r * nx, r * ny), true),
                        new LineSegment(new Point(tipR * nx, h2 - tipR * ny), true),
                        new QuadraticBezierSegment(new Point(0, h2), new Point(tipR * nx, h2 + tipR * ny), true),
                        new LineSegment(new Point(arrowWidth - r * nx, height - r * ny), true),
                        new QuadraticBezierSegment(new Point(arrowWidth, height), new Point(arrowWidth, height - r), true),
                    }, true);
            }
            else
            {
                // Mirror of the left arrow: the flat base lies at x = 0 and the tip at
                // (arrowWidth, h2).
                figure = new PathFigure(
                    new Point(0, r),
                    new PathSegment[]
                    {
                        new QuadraticBezierSegment(new Point(0, 0), new Point(r * nx, r * ny), true),
                        new LineSegment(new Point(arrowWidth - tipR * nx, h2 - tipR * ny), true),
                        new QuadraticBezierSegment(new Point(arrowWidth, h2), new Point(arrowWidth - tipR * nx, h2 + tipR * ny), true),
                        new LineSegment(new Point(r * nx, height - r * ny), true),
                        new QuadraticBezierSegment(new Point(0, height), new Point(0, height - r), true),
                    }, true);
            }

            var geo = new PathGeometry(new[] { figure });
            // Freezing makes the geometry immutable so that several brushes can share it.
            geo.Freeze();
            return geo;
        }

        // ---- cap geometry (flat vertical edge with rounded pill corners) ----

        private const double CornerRadius = 2;
        private const double CapGapInset = 1;
        private const double BaseCornerInset = CornerRadius;
        private const double TipCornerInset = 1.5; // matches arrow's tipR
        /// <summary>
        /// The body rectangle is centred with Stretch.None, so it fills the painted area
        /// horizontally only up to this width.
        /// </summary>
        private const double BodyWidth = 4000;
        private const double DescenderPadding = 2;
        /// <summary>
        /// The public value lets other code reserve the horizontal space each arrow or cap
        /// occupies.
        /// </summary>
        public const double ArrowWidthValue = 5;
        private const double ArrowWidth = ArrowWidthValue;

        /// <summary>
        /// Creates a cap geometry: one flat vertical edge and one edge with rounded
        /// top and bottom corners, inset by CapGapInset from the outer side.
        /// </summary>
        private static Geometry CreateCapGeometry(bool isLeft, double height)
        {
            // Left cap for height 14: (5,0) to (3,0), an arc to (1,2), down to (1,12), an arc to
            // (3,14), then back to (5,14) and closed. The flat side at x = 5 meets the body, and
            // the rounded side stays 1 unit in from x = 0.
            var r = CornerRadius;

            PathFigure figure;

            if (isLeft)
            {
                // Left cap: flat edge at ArrowWidth, rounded edge at CapGapInset
                figure = new PathFigure(
                    new Point(ArrowWidth, 0),
                    new PathSegment[]
                    {
                        new LineSegment(new Point(r + CapGapInset, 0), true),
                        new ArcSegment(new Point(CapGapInset, r), new Size(r, r), 0, false, SweepDirection.Counterclockwise, true),
                        new LineSegment(new Point(CapGapInset, height - r), true),
                        new ArcSegment(new Point(r + CapGapInset, height), new Size(r, r), 0, false, SweepDirection.Counterclockwise, true),
                        new LineSegment(new Point(ArrowWidth, height), true),
                    }, true);
            }
            else
            {
                // Right cap: flat edge at 0, rounded edge at ArrowWidth - CapGapInset
                figure = new PathFigure(
                    new Point(0, 0),
                    new PathSegment[]
                    {
                        new LineSegment(new Point(ArrowWidth - r - CapGapInset, 0), true),
                        new ArcSegment(new Point(ArrowWidth - CapGapInset, r), new Size(r, r), 0, false, SweepDirection.Clockwise, true),
                        new LineSegment(new Point(ArrowWidth - CapGapInset, height - r), true),
                        new ArcSegment(new Point(ArrowWidth - r - CapGapInset, height), new Size(r, r), 0, false, SweepDirection.Clockwise, true),
                        new LineSegment(new Point(0, height), true),
                    }, true);
            }

            var geo = new PathGeometry(new[] { figure });
            geo.Freeze();
            return geo;
        }

        private static TranslateTransform CreateOffset()
        {
            var t = new TranslateTransform(0, 1); // shift down 1px in WPF coords
            t.Freeze();
            return t;
        }

        private static DrawingBrush CreateBrush(Geometry geometry, Brush fill, AlignmentX alignX)
        {
            // A null pen means the shape is only filled and has no outline. Stretch.None keeps the
            // geometry at its built size, so the shape's height follows the font size rather than
            // the element's height.
            var brush = new DrawingBrush(new GeometryDrawing(fill, null, geometry))
            {
                Stretch = Stretch.None,
                AlignmentX = alignX,
                AlignmentY = AlignmentY.Center,
                Transform = VerticalOffset
            };
            brush.Freeze();
            return brush;
        }

        private static DrawingBrush CreateBodyBrush(Brush fill, double height)
        {
            // The rectangle is as tall as the arrows and caps, so with centre alignment and the
            // same offset, the body lines up vertically with them.
            var geo = new RectangleGeometry(new Rect(0, 0, BodyWidth, height));
            geo.Freeze();

            var brush = new DrawingBrush(new GeometryDrawing(fill, null, geo))
            {
                Stretch = Stretch.None,
                AlignmentX = AlignmentX.Center,
                AlignmentY = AlignmentY.Center,
                Transform = VerticalOffset
            };
            brush.Freeze();
            return brush;
        }
    }
}
