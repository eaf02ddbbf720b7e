/*
 * Lists eight internal direction values, from Top and Bottom through Front and Back.
 */
namespace CenterSpace.NMath.Stats
{
  internal enum DirectionType { Top, Bottom, Left, Right, MiddleRow, MiddleColumn, Front, Back }
}
