/*
 * Yields true for a null bound value and false otherwise.
 */
namespace Mibevex.SunWin.View;

public sealed class NullToBooleanConverter() : NullConverter<bool>(true, false)
{

}
