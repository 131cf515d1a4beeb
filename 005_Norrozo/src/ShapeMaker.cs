/*
 * Fluent builder that wraps a single new Shape and sets its fields through chained calls. The
 * constructor is private, so NewShape is the only entry point. Every setter changes the same Shape
 * and returns the builder. AddTo and Get hand out that instance itself, so calls made after AddTo
 * still change the shape already in the collection.
 */
using System.Drawing;

namespace Norrozo
{
	public class ShapeMaker
	{
        Shape		MyShape;
     
        private ShapeMaker()
        {
            MyShape = new Shape();  
        }
        
        public static ShapeMaker NewShape()
        {
            return new ShapeMaker();
        }
        
        public Shape Get()
        {
    	   return MyShape;
        }
        
        public ShapeMaker AddTo(Shapes spriteArray)
        {
            spriteArray.add(MyShape);
            return this;
        }
        
        public ShapeMaker VisibleFrame(int initialFrame)
        {
            MyShape.VisibleFrame = initialFrame;
            return this;
        }

       
        public ShapeMaker Visible(bool visible)
        {
            MyShape.Visible = visible;
            return this;
        }

        public ShapeMaker Name(string name)
        {
          MyShape.Name=name;
          return this;
        }

        
        public ShapeMaker Cmd(string command)
        {
          MyShape.Command=command;
          return this;
        }

        
        
        public ShapeMaker Text(string text)
        {
          MyShape.Text=text;
          return this;
        }

        /// <summary>
        /// The int size is widened to float for the shape's TextSize.
        /// </summary>
        public ShapeMaker TextSize(int size)
        {
          MyShape.TextSize=size;
          return this;
        }

        public ShapeMaker ForeColor(System.Drawing.Color textColor)
        {
          MyShape.ForeColor=textColor;
          return this;
        }

        public ShapeMaker TextLineAlignment(System.Drawing.StringAlignment alignment)
        {
          MyShape.TextLineAlignment=alignment;
          return this;
        }

        public ShapeMaker TextAlignment(System.Drawing.StringAlignment alignment)
        {
          MyShape.TextAlignment=alignment;
          return this;
        }


        /// <summary>
        /// The color also becomes the fill Draw uses when IsOpaque is set.
        /// </summary>
        public ShapeMaker TextOpaque(System.Drawing.Color backColor)
        {
          MyShape.BackColor=backColor;
          MyShape.FillTextBackground=true;
          return this;
        }

        /// <summary>
        /// Goes through SetPos, so DrawingRect is refreshed along with the coordinates.
        /// </summary>
        public ShapeMaker Pos(int xPos, int yPos)
        {
          MyShape.SetPos(xPos, yPos);
          return this;
        }
     

	}

}
