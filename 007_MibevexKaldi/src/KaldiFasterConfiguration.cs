using System;
using System.Collections.Generic;
using System.Linq;
using Mibevex.Kaldi.Native;

namespace Mibevex.Kaldi {
    /// <summary>
    /// Owns a native decoder configuration built from an acoustic model, a language model and
    /// option pairs. Configurations is kept so that endpoint options can be merged in later.
    /// </summary>
    public class KaldiFasterConfiguration : IDisposable {
        private static readonly object lockObject = new object();
        private bool disposed = false;
        internal IntPtr ConfigurationPtr { get; private set; }
        public Dictionary<object, object> Configurations { get; }

        public static KaldiFasterConfiguration Create(KaldiAcousticModel acousticModel, KaldiLanguageModel languageModel, Dictionary<object, object> configurations) {
            var configurationsList = MarshalUtility.ConvertToCommandLineArgs(configurations);
            // The argument array follows argv layout: slot 0 holds the program name
            // "FasterDecoder", and the converted options follow it.
            var configsInNativeUtf8 = new IntPtr[configurationsList.Count() + 1];
            configsInNativeUtf8[0] = MarshalUtility.NativeUtf8FromString("FasterDecoder");
            for (var i = 0; i < configurationsList.Count(); i++) {
                configsInNativeUtf8[i + 1] = MarshalUtility.NativeUtf8FromString(configurationsList.ElementAt(i));
            }

            var configurationPtr = IntPtr.Zero;
            lock (lockObject) {
                // The models' native pointers are passed in, so both models must outlive this
                // configuration.
                configurationPtr = NativeFasterDecoder.Create_Configuration(acousticModel.AcousticModelPtr, languageModel.LanguageModelPtr, configsInNativeUtf8.Length, configsInNativeUtf8);
            }

            // Every marshalled string is released after the native call, whether or not creation
            // succeeded.
            foreach (var nativeString in configsInNativeUtf8) {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(nativeString);
            }

            if (configurationPtr == IntPtr.Zero) {
                throw new Exception("Failed to create the faster decoder.");
            }

            return new KaldiFasterConfiguration(configurationPtr, configurations);
        }

        private KaldiFasterConfiguration(IntPtr configurationPtr, Dictionary<object, object> configurations) {
            ConfigurationPtr = configurationPtr;
            Configurations = configurations;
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

            //clean up any resource and do it with lock to make sure it's really free
            lock (lockObject) {
                // If disposing equals true, dispose all managed  
                // and unmanaged resources.
                if (disposing && !(ConfigurationPtr == IntPtr.Zero)) {
                    NativeFasterDecoder.Free_Configuration(ConfigurationPtr);
                    ConfigurationPtr = IntPtr.Zero;
                }

                // Indicate that the instance has been disposed.
                disposed = true;
            }
        }
    }
}
