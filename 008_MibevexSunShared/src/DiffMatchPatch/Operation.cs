/*
 * Kinds of diff step: delete text, insert text, or keep it equal.
 */
namespace DiffMatchPatch
{
   public enum Operation
    {
        DELETE = 0,
        INSERT = 1,
        EQUAL = 2
    }
}
