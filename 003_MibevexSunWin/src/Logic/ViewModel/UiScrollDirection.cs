/*
 * Scroll directions used by view models.
 */
namespace Mibevex.SunWin.Logic.ViewModel;

public enum UiScrollDirection
{
  Up,
  Down,
  Left,
  Right
}
