/*
 * Where the ellipsis goes when text is shortened.
 */
namespace Mibevex.SunWin.View;

internal enum EllipsisPosition
{
  Start,
  Middle,
  End
}
