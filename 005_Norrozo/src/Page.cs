/*
 * Represents one screen: its shapes, a Dot into whose InQueue it posts commands, its client
 * rectangle and its background colour. The host drives it through Draw, Tick and the mouse
 * handlers. Releasing the pointer over a shape that has a Command posts that command. Pressing on
 * an auto-repeat shape starts an AutoRepeater, which Tick polls to post repeated commands until
 * MouseUp drops it. Hover changes are tracked, and the areas of affected shapes go into
 * Engine.UpdateAreas for redraw. Pages is a plain list of pages; PagesTable maps names to pages
 * and passes drawing and resizing on to them.
 */
using System;
using System.Drawing;
using BeldaLix;
using System.Collections;

namespace Norrozo
{
    public class Page
    {
        /// <summary>
        /// Non-null only between a press on an auto-repeat shape and the next MouseUp.
        /// </summary>
        private AutoRepeater ClickRepeater = null; //click-autorepeater mechanism
	private Shape HoveredShape = null;

        //current kernel
        private Kernel engine;
        public Kernel Engine
        {
            get { return engine; }
            set { engine = value; }
        }

        //name of this page
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        //shapes
        private Shapes pageShapes;
        public Shapes PageShapes
        {
            get { return pageShapes; }
            set { pageShapes = value; }
        }

        //the HQ dot of a page
        private Dot pageDot;
        public Dot PageDot
        {
            get { return pageDot; }
            set { pageDot = value; }
        }

        //client rect
        private Rectangle clientRectangle;
        public Rectangle ClientRectangle
        {
            get { return clientRectangle; }
            set { clientRectangle = value; }
        }

        //background color
        private Color backgroundColor;
        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }
        
        //constructor
        public Page(Kernel core, Rectangle clientRectangle)
        {
            Engine = core;
            PageShapes = new Shapes();
            PageDot = new Dot("Page");

            ClientRectangle = clientRectangle;

            BackgroundColor = Color.Black;
        }

        public virtual void Enter()
        {
        }

        public virtual void Init()
        {
        }

        public virtual void OnSize(Rectangle clientRectangle)
        {
        }

        public virtual void Draw(Graphics graphics)
        {
            // The whole surface is cleared before the shapes are drawn over it.
            graphics.Clear(BackgroundColor);
            PageShapes.Draw(graphics);
        }

        public virtual void Close()
        {
            PageDot.OnClose();
        }

	public virtual bool Tick()
        {
            //click-autorepeater mechanism: generate the next command if needed
            if (ClickRepeater != null && ClickRepeater.IsClickToRepeat())
            {
                // AutoRepeatCommand takes precedence and Command is the fallback. If both are
                // empty, nothing is posted, but the repeater has still advanced its timing.
                if (!string.IsNullOrEmpty(ClickRepeater.ClickedShape.AutoRepeatCommand))
                {
                    PageDot.InQueue.Add(new CmdCommand(ClickRepeater.ClickedShape.AutoRepeatCommand));
                }
                else
                {
                    if (!string.IsNullOrEmpty(ClickRepeater.ClickedShape.Command))
                    {
                        PageDot.InQueue.Add(new CmdCommand(ClickRepeater.ClickedShape.Command));
                    }
                }

            }

            // The engine's update areas are passed in so shapes can register what needs redrawing.
            // The result of PageShapes.Tick is returned.
            return PageShapes.Tick(Engine.UpdateAreas); //redraw whatever need to be
        }

        public virtual bool MouseDown(int X, int Y)
        {
            Shape hit = PageShapes.Hit(X, Y);
            if (hit!=null && hit.AutoRepeat)
            {
                // A fresh repeater is made on every such press. It fires 1000 ms after the press,
                // again 1000 ms later, and from then on every AutoRepeatDelay milliseconds.
                ClickRepeater = new AutoRepeater(hit.AutoRepeatDelay); //click-autorepeater mechanism: start autorepeat
                ClickRepeater.ClickedShape = hit;
            }
            return false;
        }

	public virtual bool MouseMove(int X, int Y)
        {
            bool update = false;
            Shape hit = PageShapes.Hit(X, Y);
            
            // Hover state changes only when the pointer crosses into a different hoverable shape,
            // so moving within one shape returns false. Both the old and the new shape's areas are
            // queued for redraw. Moving onto empty space or a non-hoverable shape clears the
            // hover.
            if (null!=hit && hit.CanHover)
            {
                if (HoveredShape != hit)
                {
                    if (HoveredShape != null)
                    {
                        HoveredShape.Hover(false);
                        Engine.UpdateAreas.AddShapeArea(HoveredShape);
                    }
                    HoveredShape = hit;
                    HoveredShape.Hover(true);
                    Engine.UpdateAreas.AddShapeArea(HoveredShape);
                    update = true;
                }
            }
            else if (HoveredShape != null)
            {
                HoveredShape.Hover(false);
                Engine.UpdateAreas.AddShapeArea(HoveredShape);
                HoveredShape = null;
                update = true;
            }
            
            return update;
        }

        public virtual bool MouseUp(int X, int Y)
        {
            bool update = false;

            Shape hit = PageShapes.Hit(X, Y);
            // The command fires for whatever shape is under the pointer at release, wherever the
            // press began. An auto-repeat shape therefore posts its Command once more on release.
            // This method always returns false.
            if (null != hit)
            {
                if (!string.IsNullOrEmpty(hit.Command))
                {
                    PageDot.InQueue.Add(new CmdCommand(hit.Command));
                }
            }

            //click-autorepeater mechanism: stop autorepeat
            ClickRepeater = null;
            
            return update;
        }

        //resize
        public virtual void SizeChanged(Rectangle clientRectangle)
        {
            // Only the stored rectangle changes here; OnSize is not called.
            this.ClientRectangle = clientRectangle;
        }
    }

    public class Pages : System.Collections.CollectionBase
    {
        public Pages()
        {
        }

        /// <summary>
        /// The added page is returned so the caller can keep a reference in one step.
        /// </summary>
        public Page Add(Page tm)
        {
            this.List.Add(tm);
            return tm;
        }

        public Page this[int index]
        {
            get { return (Page)this.List[index]; }
            set { this.List[index] = value; }
        }
    }

    public class PagesTable
    {
        /// <summary>
        /// Pages are keyed by name. A missing key reads back as null, and the setter adds a page or
        /// replaces the existing one.
        /// </summary>
        Hashtable Table;

        public ICollection Keys
        {
            get { return Table.Keys; }
        }

        public PagesTable()
        {
            Table = new Hashtable();
        }

        public bool Contains(string key)
        {
            return Table.Contains(key);
        }

        public Page this[string key]
        {
            get { return (Page)Table[key]; }
            set { Table[key] = value; }
        }

        public void Draw(string key, Graphics graphics)
        {
            Page page;

            // An unknown key draws nothing.
            if (null != (page = this[key]))
                page.Draw(graphics);
        }

        public void SizeChanged(Rectangle clientRectangle)
        {
            String pageName;

            // Every page receives the new client rectangle, whether or not it is currently shown.
            foreach (String k in Keys)
            {
                pageName = k;
                this[pageName].SizeChanged(clientRectangle);
            }
        }
    }
}
