/*
 * Represents one recognizer model offered to the user, built either from an online model
 * description or from locally installed model files. The constructor used decides which one of
 * LocalRecognizer and OnlineRecognizer is set, and IsLocal and IsOnline report which. Name,
 * description, tag and id are copied at construction.
 */
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.LocalService;

namespace Mibevex.SunWin.Model
{
    public class AvailableRecognizerModel
    {
        public RecognizerFilesStatus? LocalRecognizer { get; }
        public RecognizerModel? OnlineRecognizer { get; }

        public bool IsLocal => LocalRecognizer != null;
        public bool IsOnline => OnlineRecognizer != null;

        public bool ShowIcon { get; set; } = true;
        public Guid Id { get; }
        public string Name { get; }
        public string Description { get; }
        public string Tag { get; }

        /// <summary>
        /// Entries built from an online model keep this command, which does nothing; only the local
        /// constructor replaces it.
        /// </summary>
        public RelayCommand DeleteCommand { get; } = new RelayCommand((_) => { });

        public AvailableRecognizerModel(RecognizerModel onlineRecognizer)
        {
            OnlineRecognizer = onlineRecognizer;
            Name = onlineRecognizer.Name;
            Description = onlineRecognizer.Description;
            Tag = onlineRecognizer.Tag;
            Id = onlineRecognizer.Id;
        }

        public AvailableRecognizerModel(RecognizerFilesStatus localRecognizer, Action<AvailableRecognizerModel>? deleteCallBack = null)
        {
            // A local entry needs files that are available and a worker config; missing friendly
            // texts fall back to fixed placeholders.
            if (!localRecognizer.IsAvailable || localRecognizer.WorkerConfig == null) throw new ArgumentException($"The local recognizer is not available");

            LocalRecognizer = localRecognizer;
            Id = localRecognizer.WorkerConfig.Id;
            Name = localRecognizer.WorkerConfig.FriendlyName ?? "Local recognizer";
            Description = localRecognizer.WorkerConfig.FriendlyDescription ?? "No description";
            Tag = localRecognizer.WorkerConfig.Tag ?? "No tag";
            DeleteCommand = new RelayCommand((o) =>
            {
                // With a null callback, delete does nothing; the entry itself is passed so the
                // caller can remove it.
                deleteCallBack?.Invoke(this);
            });
        }
    }
}
