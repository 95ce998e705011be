/*
 * Loads a Kaldi language model through native code and keeps the word and phone symbol lists in
 * managed arrays. Load checks each file and strips the trailing id from every symbol line. It
 * passes the paths to the native loader as UTF-8 strings under a lock shared by all instances,
 * frees those strings and wraps the returned pointer. Dispose frees the native model under the
 * same lock and clears the pointer.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Mibevex.Kaldi.Native;

namespace Mibevex.Kaldi
{
    public class KaldiLanguageModel : IDisposable
    {
        private bool disposed = false;
        /// <summary>
        /// Static, so native loads and frees are serialized across every instance in the process.
        /// </summary>
        private static readonly object lockObject = new object();

        public string[] Words { get; }
        public string[] Phones { get; }
        internal IntPtr LanguageModelPtr { get; private set; }

        /// <summary>
        /// Same as the three-argument overload with no phone symbols, which leaves Phones null.
        /// </summary>
        public static KaldiLanguageModel Load(string languageModelFile, string wordSymbolsFile)
        {
            return Load(languageModelFile, wordSymbolsFile, null);
        }

        public static KaldiLanguageModel Load(string languageModelFile, string wordSymbolsFile, string phoneSymbolsFile)
        {
            if (!File.Exists(languageModelFile))
            {
                throw new FileNotFoundException("File not found.", languageModelFile);
            }

            if (!File.Exists(wordSymbolsFile))
            {
                throw new FileNotFoundException("File not found.", wordSymbolsFile);
            }

            if (phoneSymbolsFile != null && !File.Exists(phoneSymbolsFile))
            {
                throw new FileNotFoundException("File not found.", phoneSymbolsFile);
            }

            // Parse known words: Format is: "Word" "Id"
            var lines = File.ReadAllLines(wordSymbolsFile, Encoding.UTF8);
            // Each line loses everything from its last space on, so "hello 42" becomes "hello". A
            // line with no space, or one separated by a tab, stays whole. Array index follows line
            // order.
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Contains(" "))
                {
                    lines[i] = lines[i].Substring(0, lines[i].LastIndexOf(" "));
                }
            }

            string[] phones = null;
            if (phoneSymbolsFile != null)
            {
                // Parse known phones: Format is: "Phone" "Id"
                phones = File.ReadAllLines(phoneSymbolsFile, Encoding.UTF8);
                for (int i = 0; i < phones.Length; i++)
                {
                    if (phones[i].Contains(" "))
                    {
                        phones[i] = phones[i].Substring(0, phones[i].LastIndexOf(" "));
                    }
                }
            }

            // These buffers come from AllocHGlobal and are released with FreeHGlobal right after
            // the native call, before the result is checked.
            var lmPtr = MarshalUtility.NativeUtf8FromString(languageModelFile);
            var wordSymsPtr = MarshalUtility.NativeUtf8FromString(wordSymbolsFile);
            var phoneSymsPtr = phoneSymbolsFile != null ? MarshalUtility.NativeUtf8FromString(phoneSymbolsFile) : IntPtr.Zero;

            IntPtr internalLanguageModel = IntPtr.Zero;
            lock (lockObject)
            {
                internalLanguageModel = Online2Nnet3Shared.LoadLanguageModel(lmPtr, wordSymsPtr, phoneSymsPtr);
            }

            Marshal.FreeHGlobal(lmPtr);
            Marshal.FreeHGlobal(wordSymsPtr);
            if (phoneSymsPtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(phoneSymsPtr);
            }

            // A zero pointer means the native loader failed; the phone symbols file is not named
            // in the message.
            if (internalLanguageModel == IntPtr.Zero)
            {
                throw new FileLoadException("Failed to load the Language model: '" + languageModelFile + "', '" + wordSymbolsFile + "'");
            }

            return new KaldiLanguageModel(internalLanguageModel, lines, phones);
        }

        private KaldiLanguageModel(IntPtr LanguageModelPtr, string[] words, string[] phones)
        {
            this.LanguageModelPtr = LanguageModelPtr;
            Words = words;
            Phones = phones;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clearing the pointer keeps a second free from reaching native code; with disposing
        /// false, nothing is freed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            lock (lockObject)
            {
                if (disposing)
                {
                    if (LanguageModelPtr != IntPtr.Zero)
                    {
                        Online2Nnet3Shared.FreeLanguageModel(LanguageModelPtr);
                        LanguageModelPtr = IntPtr.Zero;
                    }
                }
                disposed = true;
            }
        }
    }
}
