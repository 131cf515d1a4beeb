/*
 * Computes a shape's X, Y or Width from a fixed point, an outer rectangle, or another shape,
 * writing straight into the shape. Every Position here returns false. Most rules accept either a
 * Rectangle or a target shape. A non-empty rectangle wins; otherwise the target shape is used;
 * with neither, the shape is left untouched. Positioners holds a list of rules and applies them in
 * reverse order of addition. It flags Positioned afterwards, and adding a rule clears that flag so
 * callers know layout must be rerun.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Norrozo
{
    public class Positioner
    {
        public Positioner()
        {
        }

	/// <summary>
	/// The base rule changes nothing.
	/// </summary>
	public virtual bool Position(Shape shape)
        {
            return false;
        }
    }

    public class FixedPositioner : Positioner
    {
        private int posX = -1;
        private int posY = -1;

        public FixedPositioner(int posX, int posY)
        {
            this.posX = posX;
            this.posY = posY;
        }

        /// <summary>
        /// An axis is written only when the shape's size on that axis is not negative.
        /// </summary>
        public override bool Position(Shape shape)
        {

            if (shape.Width >= 0)
                shape.X = posX;

            if (shape.Height >= 0)
                shape.Y = posY;
            return false;
        }
    }

    public class CenterPositioner : Positioner
    {
        private Rectangle OuterRect;

        public CenterPositioner(Rectangle outerRect)
        {
            OuterRect = outerRect;
        }

        public override bool Position(Shape shape)
        {

            // Integer division centres the shape relative to the rectangle's own width, ignoring
            // its Left. An 800-wide rectangle and a 300-wide shape give X 250. A shape wider than
            // the rectangle gets a negative X.
            if (shape.Width >= 0)
                shape.X = (int)((OuterRect.Width - shape.Width) / 2);

            if (shape.Height >= 0)
                shape.Y = (int)((OuterRect.Height - shape.Height) / 2);
            return false;
        }
    }

    public class CenterHorizontallyPositioner : Positioner
    {
        private Rectangle OuterRect;

        public CenterHorizontallyPositioner(Rectangle outerRect)
        {
            OuterRect = outerRect;
        }

        public override bool Position(Shape shape)
        {

            if (shape.Width >= 0)
                shape.X = (int)((OuterRect.Width - shape.Width) / 2);

            return false;
        }
    }

    public class CenterVerticallyPositioner : Positioner
    {
        private Rectangle OuterRect;
        private Shape TargetShape;

        public CenterVerticallyPositioner(Rectangle outerRect)
        {
            OuterRect = outerRect;
        }

        public CenterVerticallyPositioner(Shape targetShape)
        {
            TargetShape = targetShape;
        }

        public override bool Position(Shape shape)
        {
            if (shape.Height >= 0)
            {
                // Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero, so a
                // zero rectangle counts as absent. In the target branch, a target at Y 100 with
                // height 60 and a shape 20 high give Y 120, centring the shape within the target's
                // vertical span.
                if (!OuterRect.IsEmpty)
                    shape.Y = (int)((OuterRect.Height - shape.Height) / 2);
                else if (TargetShape != null)
                    shape.Y = (int)TargetShape.Y + (int)((TargetShape.Height - shape.Height) / 2);
            }
            return false;
        }
    }

    public class AlignToRightPositioner : Positioner
    {
        private Rectangle OuterRect;
        private Shape TargetShape;
        private int Margin = 20;

        public AlignToRightPositioner(Rectangle outerRect)
        {
            OuterRect = outerRect;
        }

        public AlignToRightPositioner(Rectangle outerRect, int margin)
        {
            OuterRect = outerRect;
            Margin = margin;
        }

        public AlignToRightPositioner(Shape targetShape, int margin)
        {
            TargetShape = targetShape;
            Margin = margin;
        }

        public override bool Position(Shape shape)
        {
            if (shape.Width >= 0)
            {
                // Rectangle case: width 800, shape 200 and margin 20 give X 580, so the right edge
                // sits 20 inside. Target case: the shape is placed past the target's right edge
                // instead. A target at X 50 with width 100 and margin 10 gives X 160.
                if (!OuterRect.IsEmpty)
                    shape.X = (OuterRect.Width - shape.Width - Margin);
                else if (TargetShape != null)
                    shape.X = ((TargetShape.X + TargetShape.Width) + Margin);
            }
            return false;
        }
    }

    public class AlignToLeftPositioner : Positioner
    {
        private Rectangle OuterRect;
        private Shape TargetShape;
        private int Margin = 20;

        public AlignToLeftPositioner(Rectangle outerRect)
        {
            OuterRect = outerRect;
        }

        public AlignToLeftPositioner(Shape targetShape)
        {
            TargetShape = targetShape;
        }

        public override bool Position(Shape shape)
        {
            if (shape.Width >= 0)
            {
                // The rectangle case indents by Margin from the rectangle's Left. The target case
                // copies the target's X with no margin.
                if (!OuterRect.IsEmpty)
                    shape.X = (OuterRect.Left + Margin);
                else if (TargetShape != null)
                    shape.X = (TargetShape.X);
            }
            return false;
        }
    }

    public class AlignToTopPositioner : Positioner
    {
        private Rectangle OuterRect;
        private Shape TargetShape;
        private int Margin = 20;

        public AlignToTopPositioner(Rectangle outerRect)
        {
            OuterRect = outerRect;
        }

        public AlignToTopPositioner(Shape targetShape)
        {
            TargetShape = targetShape;
        }

        public AlignToTopPositioner(Rectangle outerRect, int margin)
        {
            OuterRect = outerRect;
            Margin = margin;
        }

        public AlignToTopPositioner(Shape targetShape, int margin)
        {
            TargetShape = targetShape;
            Margin = margin;
        }

        public override bool Position(Shape shape)
        {
            // Unlike the other rules, Y is written here even when the shape's height is negative.
            // In the target case, Y is offset by Margin below the target's top, not its bottom.
            if (!OuterRect.IsEmpty)
                shape.Y = OuterRect.Top + Margin;
            else if (TargetShape != null)
                shape.Y = TargetShape.Y + Margin;
            return false;
        }
    }

    public class AlignToBottomPositioner : Positioner
    {
        private Rectangle OuterRect;
        private Shape TargetShape;
        private int Margin = 15;

        public AlignToBottomPositioner(Rectangle outerRect)
        {
            OuterRect = outerRect;
        }

        public AlignToBottomPositioner(Shape targetShape)
        {
            TargetShape = targetShape;
        }

        public override bool Position(Shape shape)
        {
            if (shape.Height >= 0)
            {
                // The rectangle case uses Bottom, so the rectangle's Y offset is included, and the
                // default margin is 15. The target case places the shape under the target with
                // half the margin, by integer division: 15 becomes 7.
                if (!OuterRect.IsEmpty)
                    shape.Y = (OuterRect.Bottom - shape.Height - Margin);
                else if (TargetShape != null)
                    shape.Y = (TargetShape.Y + TargetShape.Height) + Margin / 2;
            }
            return false;
        }
    }

    public class AlignRightSidesPositioner : Positioner
    {
        private Rectangle OuterRect;
        private Shape TargetShape;
        private int Margin = 20;

        public AlignRightSidesPositioner(Rectangle outerRect)
        {
            OuterRect = outerRect;
        }

        public AlignRightSidesPositioner(Shape targetShape)
        {
            TargetShape = targetShape;
        }

        public override bool Position(Shape shape)
        {
            if (shape.Width >= 0)
            {
                // The target case makes the right edges coincide. A target at X 100 with width 200
                // and a 50-wide shape give X 250.
                if (!OuterRect.IsEmpty)
                    shape.X = (OuterRect.Width -shape.Width - Margin);
                else if (TargetShape != null)
                    shape.X = ((TargetShape.X + TargetShape.Width) - shape.Width);
            }
            return false;
        }
    }

    public class StretchToPositioner : Positioner
    {
        private StretchSide SideToStretch;
        private Shape TargetShape;

        public StretchToPositioner(StretchSide sideToStretch, Shape targetShape)
        {
            SideToStretch = sideToStretch;
            TargetShape = targetShape;
        }

        /// <summary>
        /// Only StretchSide.Right changes the shape; the other sides do nothing. Width becomes the
        /// gap up to 20 pixels before the target's X. A shape at X 40 and a target at X 300 give
        /// width 240. The rule reads the shape's current X, so the rule that sets X must run first.
        /// Because Positioners runs in reverse order, that means adding it after this rule.
        /// </summary>
        public override bool Position(Shape shape)
        {
            int margin = 20;

            switch(SideToStretch)
            {
                case StretchSide.Left:
                    break;
                case StretchSide.Top:
                    break;
                case StretchSide.Right:
                    shape.Width = TargetShape.X - margin - shape.X;
                    break;
                case StretchSide.Bottom:
                    break;
            }

            return false;
        }
    }

    public class Positioners : System.Collections.CollectionBase
    {
        private bool positioned;
        /// <summary>
        /// True after Position has run with no rules added since.
        /// </summary>
        public bool Positioned { get { return positioned; } set { positioned = value; } }

        public Positioners()
        {
        }

        public void Add(Positioner tm)
        {
            this.List.Add(tm);
            // Any new rule invalidates the last layout.
            this.Positioned = false; //must refresh
        }

        public Positioner this[int index]
        {
            get { return (Positioner)this.List[index]; }
            set { this.List[index] = value; }
        }

        public void Position(Shape shape)
        {
            // The last added rule runs first. For rules that write the same axis, the earliest
            // added one runs last and its value stands.
            for(int i=Count-1;i>=0;i--)
            {
                this[i].Position(shape);
            }

            Positioned = true;
        }
    }
}
