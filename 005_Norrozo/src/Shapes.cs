/*
 * Ordered, optionally named list of Shape objects built on CollectionBase. Draw and Tick walk the
 * list from first to last, so later shapes paint over earlier ones. Hit walks it from last to
 * first, so the shape on top wins a click. Bulk setters push one value, such as a frame or
 * visibility, to every member.
 */
using System;
using System.Security.Permissions;

using System.Drawing;
using System.Drawing.Imaging;

using System.Windows.Forms;
using System.Collections;



namespace Norrozo
{
    #region Shapes
        public class Shapes : CollectionBase
        {
            public Shapes() {}

            public Shapes(string name)
            {
                Name=name;
            }
			
            #region Name
				private string name;
				public string Name
				{
					get { return name; }
					set { name = value; }
				}
		    #endregion

            public void add( Shape tm ) { List.Add( tm ); }

            public Shape this[ int index ]
            {
                get { return( (Shape) List[index] ); }
                set { List[index] = value; }
            }

            #region Last & First
				/// <summary>
				/// Last and First index the list directly, so on an empty collection they throw
				/// instead of returning null.
				/// </summary>
				public Shape Last
				{
					get { return (Shape)List[Count-1]; }
				}

				public Shape First
				{
					get { return (Shape)List[0]; }
				}
		    #endregion
            #region Hit
				public Shape Hit( int X,int Y )
				{
                    // Scanning from the end returns the topmost visible shape under the point, or
                    // null when none contains it.
                    for (int i = Count-1;i>=0;i--)
					{
						if (this[i].Visible)
						if (this[i].Contains(X,Y))
						{
							return this[i];
						}
					}
				    return null;
				}
		    #endregion
            #region Draw
				public void Draw(Graphics graphics)
				{
					for (int i=0;i<Count;i++)
					{
						this[i].Draw(graphics);
					}
				}
		    #endregion
            #region Tick
				public bool Tick(RedrawAreaCollection redrawAreas)
				{
					bool  tickStatus = false;

					for (int i=0;i<Count;i++)
					{
						// The non-short-circuit |= ticks every shape even after one has reported
						// activity, and the result is true if any shape was active.
						tickStatus |= this[i].Tick(redrawAreas);
					}
					return tickStatus;
				}
		    #endregion
            public void SetFrame( int currentFrame )
            {
                for(int i=0;i<Count;i++)
                {
                   this[i].VisibleFrame=currentFrame;
                }
            }
            #region Visible
				/// <summary>
				/// Write-only; it sets Visible on every current member and keeps no state of its
				/// own.
				/// </summary>
				public bool Visible 
				{
					set
					{
						for(int i=0;i<Count;i++)
						{
							this[i].Visible = value;
						}
					}
				}
		    #endregion
            /// <summary>
            /// Returns the first shape whose name matches exactly, or null.
            /// </summary>
            public Shape FindName( string spriteName )
            {
                for (int i=0;i<Count;i++ )
                {
                  if(this[i].Name == spriteName)
                  {
                    return this[i];
                  }
                }

                return null;
            }

		}
    #endregion
}
