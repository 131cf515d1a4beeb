/*
 * Drawable element with a position, an optional bitmap, text, hover state and lists of animations,
 * positioners and sub-shapes. Width and Height start at -1, meaning unknown, and the first Draw
 * with an image fills them from the bitmap. DrawingRect is the image's screen rectangle, offset by
 * ImagePosX and ImagePosY, and it is recomputed whenever X or Y changes. Tick runs the animations
 * and records the shape's area both before and after, so the old and new positions are both
 * repainted. Draw paints an optional rounded background, then the image, then the text, in that
 * order.
 */
using System;
using System.Security.Permissions;

using System.Drawing;
using System.Drawing.Imaging;

using System.Windows.Forms;

namespace Norrozo
{
    /// <summary>
    /// Summary description for Shape.
    /// </summary>     
    public class  Shape
    {
        public int VisibleFrame=0;

        /// <summary>
        /// FrameWidth and FrameHeight return this size, which stays at -1 by -1 until something
        /// assigns it.
        /// </summary>
        public System.Drawing.Size FrameSize = new Size(-1,-1);

        public string Command="";

        public string AutoRepeatCommand=string.Empty;

        public string Name="";
        public string Text="";
        public float TextSize=12.0f;
        public System.Drawing.Color ForeColor;
        public System.Drawing.Color BackColor;
        public System.Drawing.Color HoverColor;
        public bool FillTextBackground=false;
        public bool IsStretched=false;
        public System.Drawing.Size StretchSize=new Size(0,0);

        /// <summary>
        /// DrawingRect is written only by UpdateDrawingRect, and it keeps its old value whenever
        /// the shape is neither stretched nor has an image.
        /// </summary>
        public Rectangle DrawingRect;

        public bool Visible=false;

        public bool IsOpaque { get; set; }

        public Shapes SubShapes { get; set; }

        public float Alpha { get; set; }

        public bool Flag=false;

        public bool IsHovered { get; set; }
        public bool CanHover { get; set; }

        public bool AutoRepeat { get; set; }
        public int AutoRepeatDelay { get; set; }

        public string DataTxt="";

        public StringAlignment TextLineAlignment;
        public StringAlignment TextAlignment;
        public StringFormatFlags TextFormat;
        public int TextMargin;

        public Animations ShapeAnimations { get; set; }
        public Positioners ShapePositioners { get; set; }

        #region Private Protected Fields
            /// <summary>
            /// Image stays null until SetImage is called; Draw and UpdateDrawingRect skip the
            /// bitmap while it is null.
            /// </summary>
            protected System.Drawing.Image Image = null;
            protected System.Drawing.Color ColorKey;
            private int _X;
            private int _Y;
            private int _Width;
            private int _Height;
            private int _ImagePosX;
            private int _ImagePosY;
            private System.Drawing.Imaging.ImageAttributes imageAttr;

            protected bool HasCustomRectText=false;
            protected Rectangle CustomRectText;

        #endregion

        #region Constructors
            public Shape() 
            {
                SubShapes = new Shapes();
                ShapeAnimations=new Animations();
                ShapePositioners=new Positioners();
                Visible = true;
                // The color key makes pure green pixels transparent when the image is drawn
                // without alpha.
                InitImageAttributes(Color.FromArgb(0,255,0));

                // ClearText sets TextSize to 15, which replaces the field default of 12.
                ClearText();

                Alpha=1.0f;

                // -1 marks the size as unknown; Draw replaces it with the bitmap size the first
                // time it runs with an image.
                Width=-1;
                Height=-1;

                AutoRepeatDelay = 200;
            }
            /// <summary>
            /// Also sets BackColor to black, so every call, including the ones in SetImage,
            /// discards any earlier background color. Passing the same color as the low and high
            /// key limits makes exactly that color transparent.
            /// </summary>
            protected void InitImageAttributes(Color colorKey)
            {
                BackColor=Color.Black;

                ColorKey = colorKey;
                imageAttr = new ImageAttributes();
                imageAttr.SetColorKey(ColorKey, ColorKey);
            }
        #endregion
        #region Texts
            public void ClearText()
            {
                Text=String.Empty;
                TextSize=15.0f;
                ForeColor=Color.Black;

                TextLineAlignment=StringAlignment.Center;
                TextAlignment=StringAlignment.Center;
                TextFormat=StringFormatFlags.NoWrap;
            }
        #endregion
        #region Positions
            /// <summary>
            /// Both coordinates are set before a single DrawingRect update, unlike assigning X and
            /// then Y.
            /// </summary>
            public void SetPos(int posX, int posY)
            {
                _X = posX;
                _Y = posY;
    
                UpdateDrawingRect();
            }
            
            public int X
            {
                get {return _X;}
                set
                {
                    _X = value;
                    UpdateDrawingRect();
                }
            }
    
            public int Y
            {
                get {return _Y;}
                set 
                {
                    _Y = value;
                    UpdateDrawingRect();
                }
            }
            /// <summary>
            /// Changing Width or Height does not refresh DrawingRect; only the position setters and
            /// Draw's first sizing do that.
            /// </summary>
            public int Width
            {
                get { return _Width; }
                set { _Width = value; }
            }
            public int Height
            {
                get { return _Height; }
                set { _Height = value; }
            }

            public int ImagePosX
            {
                get { return _ImagePosX; }
                set { _ImagePosX = value; }
            }

            public int ImagePosY
            {
                get { return _ImagePosY; }
                set { _ImagePosY = value; }
            }
        #endregion


        /// <summary>
        /// Backslashes are turned into the platform's directory separator before the bitmap is
        /// loaded. DrawingRect isn't recomputed here; it catches up on the next position change or
        /// on a Draw while Width or Height is still negative.
        /// </summary>
        public void SetImage( string filename )
        {
            //Load Image
            Image=new Bitmap( filename.Replace('\\', System.IO.Path.DirectorySeparatorChar) );

            InitImageAttributes(Color.FromArgb(0,255,0));

            imageAttr = new ImageAttributes();
            imageAttr.SetColorKey( ColorKey, ColorKey );
        }

        /// <summary>
        /// Draws from a new Bitmap built from the given one, with the same attribute and BackColor
        /// reset as the file overload.
        /// </summary>
        public void SetImage( Bitmap bmp )
        {
            //Clone Image
            Image=new Bitmap( bmp );

            InitImageAttributes(Color.FromArgb(0,255,0));

            imageAttr = new ImageAttributes();
            imageAttr.SetColorKey( ColorKey, ColorKey );
        }
 
        /// <summary>
        /// Returns true only when at least one animation exists. The area is added before and after
        /// Animate, so a shape moving from x=10 to x=20 queues both rectangles and no trail is left
        /// behind.
        /// </summary>
        public virtual bool Tick( RedrawAreaCollection redrawAreas )
        {
            bool Active = false;

            if (ShapeAnimations.Count > 0)
            {
                redrawAreas.AddShapeArea(this);
                ShapeAnimations.Animate(this); 
                redrawAreas.AddShapeArea(this);

                Active=true;
            }

            return Active;
        }

        #region Boundaries
            public int FrameWidth
            {
                get { return FrameSize.Width; }
            }
            
            public int FrameHeight
            {
                get { return FrameSize.Height; }
            }
               
            /// <summary>
            /// With empty text this is just DrawingRect; otherwise it is the smallest rectangle
            /// that covers both the image and the text areas.
            /// </summary>
            public Rectangle AutoDrawingRect
            {
                get
                {
                    if (!String.IsNullOrEmpty(Text))
                        return Rectangle.Union(DrawingTextRect,DrawingRect);
                    else
                        return DrawingRect;
                }
            }

            /// <summary>
            /// A custom text rectangle is read as relative to DrawingRect's corner: DrawingRect at
            /// (50,60) plus custom (5,5,40,10) gives (55,65,40,10).
            /// </summary>
            public Rectangle DrawingTextRect
            {
                get
                {
                    Rectangle Area;
    
                    if(HasCustomRectText)
                    {
                        Area = new Rectangle(DrawingRect.X + CustomRectText.X,
                                        DrawingRect.Y + CustomRectText.Y,
                                        CustomRectText.Width,
                                        CustomRectText.Height);
                    }
                    else
                    {
                        Area = DrawingRect;
                    }
                
                    return Area;
                }
            }
            
            /// <summary>
            /// Stretching takes priority over the image size, and both branches add the ImagePos
            /// offsets to the shape's X and Y.
            /// </summary>
            protected void UpdateDrawingRect()
            {
                if(IsStretched)
                {
                    DrawingRect = new Rectangle(_X+ImagePosX,
                                            _Y+ImagePosY,
                                            StretchSize.Width,
                                            StretchSize.Height);
                }
                else
                if (Image!=null)
                {
                 DrawingRect = new Rectangle(   _X+ImagePosX,
                                                _Y+ImagePosY,
                                                Image.Width,
                                                Image.Height
                                            );
                }
            }
        #endregion
        #region Draw
            /// <summary>
            /// Any exception thrown while drawing is caught and ignored, so a failing shape simply
            /// draws partially and its caller carries on.
            /// </summary>
            public void Draw(Graphics graphics)
            {
                try
                {
                    if (Visible)
                    {
                        if (Image!=null)
                        {
                           // Only the negative side is filled from the bitmap; a size that is
                           // already set is kept.
                           if (Width<0 || Height<0)
                           {
                              if (Width<0)
                                Width=Image.Width;
                              if (Height<0)
                                Height=Image.Height;
                              UpdateDrawingRect();
                           }
                        }

                        // Positioners run once, until they report Positioned, and they run before
                        // anything is painted.
                        if (ShapePositioners.Count>0)
                            if (!ShapePositioners.Positioned)
                                ShapePositioners.Position(this);

                        // The rounded fill uses X, Y, Width and Height, not DrawingRect, so the
                        // ImagePos offsets don't move it.
                        if (IsOpaque == true)
                        {
                            Color brushColor = IsHovered == true ? HoverColor : BackColor;
                            using (Brush brush = new SolidBrush(brushColor))
                            {
                                ExtendedGraphics g = new ExtendedGraphics(graphics);
                                g.FillRoundRectangle(brush, X, Y, Width, Height, 12);
                            }

                        }
                        if (Image!=null)
                        {
                            // Any alpha other than 1 takes the alpha path; exactly 1 draws with
                            // the color-key attributes.
                            if (Alpha != 1.0d)
                                DrawAlpha(Image,DrawingRect,graphics, Alpha);
                            else
                                graphics.DrawImage(Image, DrawingRect, 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, imageAttr);
                        }
                        
                        DrawContent(graphics);

                    }
                }
                catch
                {

                }
            }

            /// <summary>
            /// Matrix33 scales each pixel's alpha channel, so 0.5 draws the image at half opacity.
            /// The image is drawn at its own pixel size from the rectangle's top-left corner, and
            /// the attributes carry only the color matrix, not a color key.
            /// </summary>
            public static void DrawAlpha(Image b, Rectangle rect, Graphics g, float alpha)
            {
                try
                {
                    System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();
                    matrix.Matrix33 = alpha;
                    System.Drawing.Imaging.ImageAttributes attrib = new System.Drawing.Imaging.ImageAttributes();
                    attrib.SetColorMatrix(matrix);

                    g.DrawImage(b, new Rectangle(rect.Left, rect.Top, b.Width, b.Height), 0, 0, b.Width, b.Height, GraphicsUnit.Pixel, attrib);
                    attrib.Dispose();
                }
                catch (Exception)
                {
                   
                }
            }

           /// <summary>
           /// Text is laid out in the X, Y, Width, Height box in bold Arial at TextSize, using the
           /// shape's alignment and format flags.
           /// </summary>
           public virtual void DrawContent(Graphics graphics)
          {
              try
              {


                if (!String.IsNullOrEmpty(Text))
                {
                  Font aFont = new Font("Arial", TextSize, FontStyle.Bold);
                  SolidBrush aFontBrush = new SolidBrush(ForeColor);

                  StringFormat drawFormat= new StringFormat();
                  drawFormat.Alignment= TextAlignment;
                  drawFormat.LineAlignment= TextLineAlignment;
                  drawFormat.FormatFlags=TextFormat;

                  Rectangle rec =  new Rectangle(X, Y, Width, Height);

                  // A positive margin shrinks the box on every side: 100 by 40 with a margin of 5
                  // becomes 90 by 30, starting 5 pixels further in.
                  if (TextMargin!=0)
                    rec.Inflate(-TextMargin, -TextMargin);

                  graphics.DrawString( Text, aFont, aFontBrush, rec, drawFormat);
                  aFont.Dispose();
                  aFontBrush.Dispose();
                  drawFormat.Dispose();
                }
              }
              catch
              {

              }
              }
        #endregion

        /// <summary>
        /// An all-zero rectangle counts as nothing accumulated yet, so the shape's own DrawingRect
        /// is returned alone.
        /// </summary>
        public Rectangle GetRedrawArea(Rectangle currentRectangle)
        {
            if (!currentRectangle.IsEmpty)
             return   Rectangle.Union(currentRectangle,DrawingRect);
            else
             return  DrawingRect;
        }

        #region Interaction
            /// <summary>
            /// Hidden shapes never hit. While Width or Height is still -1 the rectangle has a
            /// negative size and contains no point.
            /// </summary>
            public bool Contains( int askX, int askY )
            {
                if (Visible)
                    return new Rectangle(X, Y, Width, Height).Contains(askX,askY);
                else
                    return false;
            }

            public void Hover(bool hoverStatus)
            {
                IsHovered=hoverStatus;
            }
        #endregion
    }


}
