using System;
using System.IO;
using Mibevex.Kaldi.Native;

namespace Mibevex.Kaldi {
    /// <summary>
    /// Owns a native acoustic model handle. Dispose frees it once.
    /// </summary>
    public class KaldiAcousticModel : IDisposable {
        /// <summary>
        /// A single static lock serialises native load and free calls across all instances.
        /// </summary>
        private static readonly object lockObject = new object();
        private bool disposed = false;
        public IntPtr AcousticModelPtr { get; private set; }

        public static KaldiAcousticModel Load(string acousticModelFile) {
            if (!File.Exists(acousticModelFile)) {
                throw new FileNotFoundException("File not found.", acousticModelFile);
            }

            // The native UTF-8 copy must be freed with FreeHGlobal after the native call, even
            // when loading fails.
            var acousticModelFileUnsafe = MarshalUtility.NativeUtf8FromString(acousticModelFile);
            var acousticModelPtr = IntPtr.Zero;
            lock (lockObject) {
                acousticModelPtr = Online2Nnet3Shared.LoadAcousticModel(acousticModelFileUnsafe);
            }

            System.Runtime.InteropServices.Marshal.FreeHGlobal(acousticModelFileUnsafe);
            // A zero handle from the native loader means loading failed.
            if (acousticModelPtr == IntPtr.Zero) {
                throw new FileLoadException("Failed to load the Acoustic model: '" + acousticModelFile + "'");
            }

            return new KaldiAcousticModel(acousticModelPtr);
        }

        private KaldiAcousticModel(IntPtr AcousticModelPtr) {
            this.AcousticModelPtr = AcousticModelPtr;
        }

        public void Dispose() {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            // If you need thread safety, use a lock around these  
            // operations, as well as in your methods that use the resource.
            if (disposed) {
                return;
            }

            lock (lockObject) {
                // Freeing only on the disposing path means an undisposed instance leaks the native
                // model, since there is no finalizer.
                if (disposing && !(AcousticModelPtr == IntPtr.Zero)) {
                    Online2Nnet3Shared.FreeAcousticModel(AcousticModelPtr);
                    AcousticModelPtr = IntPtr.Zero;
                }

                // Indicate that the instance has been disposed.
                disposed = true;
            }
        }
    }
}
