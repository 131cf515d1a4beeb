/*
 * Collects screen rectangles that need repainting, each held as a boxed Rectangle in the
 * CollectionBase list. Shapes add their own areas through AddShapeArea. A drawing pass can use
 * HasPartialArea to ask whether anything besides all-zero entries is queued.
 */
using System.Security.Permissions;
using System.Collections;


namespace Norrozo
{
    #region Redraw List
    public class RedrawAreaCollection : CollectionBase
    {
        #region Global Rect
        private System.Drawing.Rectangle _GlobalRect;
        public System.Drawing.Rectangle GlobalRect
        {
            get { return _GlobalRect; }
            set { _GlobalRect = value; }
        }
        #endregion
        #region Draw All
        private bool _DrawAll;
        public bool DrawAll
        {
            get { return _DrawAll; }
            set { _DrawAll = value; }
        }
        #endregion

        public RedrawAreaCollection()
        {
            GlobalRect=new System.Drawing.Rectangle();
        }

        public void add(System.Drawing.Rectangle tm) { List.Add(tm); }

        public void AddShapeArea(Shape pic)
        {
            // Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero, so a shape
            // at 0,0 still yields a non-empty area here.
            add(new System.Drawing.Rectangle(pic.X,
                                        pic.Y,
                                        pic.Width + 1, 
                                        pic.Height + 1));// +1 needed for hanging sprites 
        }

        public System.Drawing.Rectangle this[int index]
        {
            get { return ((System.Drawing.Rectangle)List[index]); ; }
            set { List[index] = value; }
        }

        /// <summary>
        /// Returns true at the first entry that is not all zeros; an empty list returns false. For
        /// example, (5,5,0,0) counts as a partial area, but (0,0,0,0) does not.
        /// </summary>
        public bool HasPartialArea()
        {
            for(int i=0;i<Count;i++)
            {
             System.Drawing.Rectangle area=this[i];
             if (!area.IsEmpty)
                     return true;
            }
            return false;
        }
    }
    #endregion
}
