/*
 * Declares a public class with no fields, properties or methods.
 */
using Mibevex.Kaldi.Native;

namespace Mibevex.Kaldi
{
    public class KaldiGrammarDecoder
    {
    }
}
