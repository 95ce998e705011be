/*
 * Holds the state of an update offer dialog. The constructor turns a list of available updates
 * into from/to versions, a mandatory flag and a combined change log, and the view sets Accepted
 * through AcceptedUpdateCommand. As an IProgress<float>, it also stores each reported download
 * progress value in DownloadProgress for binding.
 */
using Mibevex.Master.ApiClient;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class UpdateAvailableViewModel : ViewModelBase, IProgress<float>
    {
        private bool _IsMandatory = false;
        public bool IsMandatory { get => _IsMandatory; private set => SetField(ref _IsMandatory, value); }

        private string _ChangeLog;
        public string ChangeLog { get => _ChangeLog; private set => SetField(ref _ChangeLog, value); }

        private string _FromVersion;
        public string FromVersion { get => _FromVersion; private set => SetField(ref _FromVersion, value); }

        private string _ToVersion;
        public string ToVersion { get => _ToVersion; private set => SetField(ref _ToVersion, value); }

        private bool _Accepted = false;
        public bool Accepted { get => _Accepted; set => SetField(ref _Accepted, value); }

        private float _DownloadProgress = 0f;
        public float DownloadProgress { get => _DownloadProgress; set => SetField(ref _DownloadProgress, value); }

        private bool _IsPerUserInstallation = false;
        public bool IsPerUserInstallation { get => _IsPerUserInstallation; set => SetField(ref _IsPerUserInstallation, value); }

        private readonly UserInformation userInformation;

        public RelayCommand AcceptedUpdateCommand { get; private set; }

        /// <summary>
        /// updates must be non-empty because First throws otherwise, and ToVersion comes from its
        /// first element. The sequence is enumerated three times (First, Any, foreach). Backing
        /// fields are set directly, so construction raises no change notifications.
        /// </summary>
        public UpdateAvailableViewModel(IEnumerable<WindowsClientUpdate> updates, Version fromVersion, UserInformation userInformation, bool isPerUserInstallation)
        {
            _FromVersion = fromVersion.ToString();
            _ToVersion = updates.First().Version.ToString();
            // Development mode never makes an update mandatory; otherwise a single mandatory entry
            // is enough.
            _IsMandatory = !userInformation.DevelopmentMode && IsUpdatesMandatory(updates);
            _ChangeLog = CreateChangeLog(updates);
            _IsPerUserInstallation = isPerUserInstallation;
            AcceptedUpdateCommand = new RelayCommand(o => Accepted = true);
            this.userInformation = userInformation;
        }

        private bool IsUpdatesMandatory(IEnumerable<WindowsClientUpdate> updates)
        {
            return updates.Any(u => u.IsMandatory);
        }

        private String CreateChangeLog(IEnumerable<WindowsClientUpdate> updates)
        {
            var log = new StringBuilder();
            foreach (var update in updates)
            {
                // A null change log appends nothing, but the two AppendLine calls still add the
                // separating blank line. For example, "Fix A " and "Fix B" become "Fix A", a blank
                // line, "Fix B", a blank line.
                log.Append(update.ChangeLog?.Trim());
                log.AppendLine();
                log.AppendLine();
            }
            return log.ToString();
        }

        public void Report(float value)
        {
            DownloadProgress = value;
        }
    }
}
