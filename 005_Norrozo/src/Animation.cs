/*
 * Runs per-tick animations that change a Shape's alpha, visibility or position. Each Animate call
 * advances one step and returns true once the animation has finished. Animations applies every
 * queued animation to one shape and drops each one that reports it has finished. The fades and the
 * pulse keep their own alpha accumulator and copy it into the shape clamped to 0..1, so the shape
 * never sees an out-of-range alpha even when the accumulator overshoots. Send stores the end
 * command and target dot that PulseAnimation posts to when it ends.
 */
using System;
using BeldaLix;
using System.Collections;

namespace Norrozo
{
    public class Animation
    {
        protected string EndCommand;
        protected BeldaLix.Dot TargetDot;

        public Animation()
        {
        }

        /// <summary>
        /// The base step never finishes, so a plain Animation left in an Animations list is applied
        /// on every tick and never removed.
        /// </summary>
        public virtual bool Animate(Shape shape)
        {
            return false;
        }

        public virtual void Send(string endCommand, Dot targetDot)
        {
            TargetDot = targetDot;
            EndCommand = endCommand;
        }
    }

    public class PulseAnimation : Animation
    {
        private float Alpha = 0.01f;
        private float AlphaSpeed = 0.02f;

        public PulseAnimation(float alphaSpeed, string endCommand, Dot targetDot)
        {
            AlphaSpeed = alphaSpeed;
            base.Send(endCommand, targetDot);
        }

        public override bool Animate(Shape shape)
        {
            // With the default speed of 0.02 starting from 0.01, alpha climbs for about 50 ticks
            // before it reaches 1.
            Alpha += AlphaSpeed;

            shape.Alpha = Alpha;

            shape.Alpha = Math.Max(shape.Alpha, 0.0f);
            shape.Alpha = Math.Min(shape.Alpha, 1.0f);
            shape.Visible = true;

            // The descent always uses -0.02 per tick, whatever speed was passed to the
            // constructor, so only the rise follows alphaSpeed.
            if (Alpha >= 1.0f)
                AlphaSpeed = -0.02f;

            // The pulse ends on the first tick the accumulator drops to zero or below. The shape
            // is then hidden, and EndCommand is queued on TargetDot only if a dot was supplied.
            if (Alpha <= 0.0f)
            {
                shape.Alpha = 0.0f;
                shape.Visible = false;
                if (null != TargetDot)
                    TargetDot.InQueue.Add(new CmdCommand(EndCommand));
                return true;
            }

            return false;
        }
    }

    public class FadeInAnimation : Animation
    {
        private float Alpha = 0.00f;
        private float AlphaSpeed = 0.05f;

        public FadeInAnimation()
        {
        }

        public FadeInAnimation(float alphaSpeed)
        {
            AlphaSpeed = alphaSpeed;
        }

        public override bool Animate(Shape shape)
        {
            Alpha += AlphaSpeed;

            shape.Alpha = Alpha;

            shape.Alpha = Math.Max(shape.Alpha, 0.0f);
            shape.Alpha = Math.Min(shape.Alpha, 1.0f);
            shape.Visible = true;

            // At speed 0.05 the fade runs for about 20 ticks before the accumulator leaves the
            // open range (0,1). A zero or negative speed leaves the accumulator at or below 0 on
            // the first tick, so the fade ends at once with the shape fully opaque.
            if (Alpha > 0.0f && Alpha < 1.0f)
                return false;

            shape.Alpha = 1.0f;
            shape.Visible = true;

            return true;
        }
    }

    public class FadeOutAnimation : Animation
    {
        private float Alpha = 1.0f;
        private float AlphaSpeed = 0.05f;

        public FadeOutAnimation()
        {
        }

        public FadeOutAnimation(float alphaSpeed)
        {
            AlphaSpeed = alphaSpeed;
        }

        public override bool Animate(Shape shape)
        {
            Alpha -= AlphaSpeed;

            shape.Alpha = Alpha;

            shape.Alpha = Math.Max(shape.Alpha, 0.0f);
            shape.Alpha = Math.Min(shape.Alpha, 1.0f);
            shape.Visible = true;

            // The accumulator starts at 1, so a zero speed also finishes on the first tick, and
            // the shape ends hidden.
            if (Alpha > 0.0f && Alpha < 1.0f)
                return false;

            shape.Alpha = 0.0f;
            shape.Visible = false;

            return true;
        }
    }

    public class SlideAnimation : Animation
    {
        private float SlideXSpeed = 1.0f;
        private float SlideYSpeed = 1.0f;
        private int SlideXStart = 0;
        private int SlideYStart = 0;
        private int SlideXEnd = 0;
        private int SlideYEnd = 0;
        private int NumStep = 0;
        private int NumMaxStep = 0;

        public SlideAnimation(int startX, int endX, int startY, int endY, int nStep)
        {
            SlideXStart = startX;
            SlideXEnd = endX;
            SlideYStart = startY;
            SlideYEnd = endY;

            NumMaxStep = nStep;

            // This is the per-step delta. For example, start X 0, end X 100 and nStep 10 give 10
            // pixels per step.
            SlideXSpeed = (float)(endX-startX)/ (float)nStep;
            SlideYSpeed = (float)(endY-startY)/ (float)nStep;
        }

        public override bool Animate(Shape shape)
        {
            // The first call only places the shape at the start. Calls 2 to nStep each add one
            // delta, and call nStep+1 snaps to the end. With nStep 10 that is 9 moves, then the
            // snap, then finished.
            if (NumStep++ == 0)
            {
                shape.X = SlideXStart;
                shape.Y = SlideYStart;
                return false;
            }

            if (NumStep > NumMaxStep)
            {
                shape.X = SlideXEnd;
                shape.Y = SlideYEnd;
                return true;
            }

            // Each step truncates to int, so fractional deltas are lost. A delta of 2.5 moves X
            // from 0 to 2 to 4. The snap at the end is what lands the shape exactly on the end
            // coordinates.
            shape.X = (int)(shape.X + SlideXSpeed);
            shape.Y = (int)(shape.Y + SlideYSpeed);

            return false;
        }
    }

    public class Animations : System.Collections.CollectionBase
    {
        public Animations()
        {
        }

        public void Add(Animation tm)
        {
            this.List.Add(tm);
        }

        public Animation this[int index]
        {
            get { return (Animation)this.List[index]; }
            set { this.List[index] = value; }
        }

        /// <summary>
        /// All animations act on the same shape, and the most recently added one runs first.
        /// Walking backwards means RemoveAt never shifts an entry that has not yet been visited.
        /// </summary>
        public void Animate(Shape shape)
        {
            //animate and remove if true
            for (int i = Count - 1; i >= 0; i--)
            {
                if (this[i].Animate(shape))
                {
                    this.RemoveAt(i);
                }
            }
        }
    }
}
