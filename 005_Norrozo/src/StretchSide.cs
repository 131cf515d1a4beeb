/*
 * Enumerates the four sides of a rectangle, numbered from Left as 0.
 */
namespace Norrozo
{
  public enum StretchSide
  {
     Left=0,
     Top,
     Right,
     Bottom
  }

}
