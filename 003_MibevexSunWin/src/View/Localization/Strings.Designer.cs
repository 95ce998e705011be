namespace Mibevex.SunWin.View.Localization;

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Resources;
using System.Globalization;
using System.CodeDom.Compiler;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
[DebuggerNonUserCode]
internal class Strings {

    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal Strings() {
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mibevex.SunWin.View.Localization.Strings", typeof(Strings).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture {
        get {
            return resourceCulture;
        }
        set {
            resourceCulture = value;
        }
    }

    internal static string AboutView_About_Contribution_001_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Contribution.001.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Contribution_002_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Contribution.002.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Contribution_003_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Contribution.003.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Contribution_004_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Contribution.004.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Contribution_005_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Contribution.005.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Contribution_DataSets_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Contribution.DataSets.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Contribution_LanguageData_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Contribution.LanguageData.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Contributor_DanishGigaword_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Contributor.DanishGigaword.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Contributor_DanishLanguageLiterature_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Contributor.DanishLanguageLiterature.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Contributor_NationalLibraryNorway_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Contributor.NationalLibraryNorway.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Paragraph1_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Paragraph1.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Paragraph2_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Paragraph2.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Paragraph3_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Paragraph3.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Paragraph4_1_ReadMore_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Paragraph4.1.ReadMore.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_Paragraph4_2_OurWebsite_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.Paragraph4.2.OurWebsite.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_About_TextBlock {
        get {
            return ResourceManager.GetString("AboutView.About.TextBlock", resourceCulture);
        }
    }

    internal static string AboutView_CheckServerConnection_Button {
        get {
            return ResourceManager.GetString("AboutView.CheckServerConnection.Button", resourceCulture);
        }
    }

    internal static string AboutView_CheckServerConnection_Button_ToolTip {
        get {
            return ResourceManager.GetString("AboutView.CheckServerConnection.Button.ToolTip", resourceCulture);
        }
    }

    internal static string AboutView_Server_Title {
        get {
            return ResourceManager.GetString("AboutView.Server.Title", resourceCulture);
        }
    }

    internal static string AboutView_Version_Title {
        get {
            return ResourceManager.GetString("AboutView.Version.Title", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_Delete {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.Delete", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_DeleteConfirmation_Message {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.DeleteConfirmation.Message", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_DeleteConfirmation_Title {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.DeleteConfirmation.Title", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_Description {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.Description", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_Duration {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.Duration", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_Empty {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.Empty", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_File {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.File", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_Microphone {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.Microphone", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_NewFileName_Hint {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.NewFileName.Hint", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_Pause {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.Pause", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_Play {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.Play", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_RecordAgain {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.RecordAgain", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_Recording_Active {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.Recording.Active", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_Recording_Title {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.Recording.Title", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_Rename {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.Rename", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_SavedWords {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.SavedWords", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_StartRecording {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.StartRecording", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_StopRecording {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.StopRecording", resourceCulture);
        }
    }

    internal static string AcousticPronunciationView_Title {
        get {
            return ResourceManager.GetString("AcousticPronunciationView.Title", resourceCulture);
        }
    }

    internal static string Common_Advanced_Title {
        get {
            return ResourceManager.GetString("Common.Advanced.Title", resourceCulture);
        }
    }

    internal static string Common_Cancel_Button {
        get {
            return ResourceManager.GetString("Common.Cancel.Button", resourceCulture);
        }
    }

    internal static string Common_Close_Title {
        get {
            return ResourceManager.GetString("Common.Close.Title", resourceCulture);
        }
    }

    internal static string Common_OK_Button {
        get {
            return ResourceManager.GetString("Common.OK.Button", resourceCulture);
        }
    }

    internal static string DebugEditTextControlSupport_Start {
        get {
            return ResourceManager.GetString("DebugEditTextControlSupport.Start", resourceCulture);
        }
    }

    internal static string DebugEditTextControlSupport_Stop {
        get {
            return ResourceManager.GetString("DebugEditTextControlSupport.Stop", resourceCulture);
        }
    }

    internal static string DictationBoxWindow_Hint {
        get {
            return ResourceManager.GetString("DictationBoxWindow.Hint", resourceCulture);
        }
    }

    internal static string DictationBoxWindow_Title {
        get {
            return ResourceManager.GetString("DictationBoxWindow.Title", resourceCulture);
        }
    }

    internal static string ExportRecognitions_FailedToExport_Message {
        get {
            return ResourceManager.GetString("ExportRecognitions.FailedToExport.Message", resourceCulture);
        }
    }

    internal static string ExportRecognitions_FailedToExport_Title {
        get {
            return ResourceManager.GetString("ExportRecognitions.FailedToExport.Title", resourceCulture);
        }
    }

    internal static string InstallOfflineRecognizerModelCommand_InvalidZipFile_Message {
        get {
            return ResourceManager.GetString("InstallOfflineRecognizerModelCommand.InvalidZipFile.Message", resourceCulture);
        }
    }

    internal static string InstallOfflineRecognizerModelCommand_InvalidZipFile_Title {
        get {
            return ResourceManager.GetString("InstallOfflineRecognizerModelCommand.InvalidZipFile.Title", resourceCulture);
        }
    }

    internal static string InstallOfflineRecognizerModelCommand_MissingRightsToInstallRecognizerModel_Message {
        get {
            return ResourceManager.GetString("InstallOfflineRecognizerModelCommand.MissingRightsToInstallRecognizerModel.Message", resourceCulture);
        }
    }

    internal static string InstallOfflineRecognizerModelCommand_MissingRightsToInstallRecognizerModel_Title {
        get {
            return ResourceManager.GetString("InstallOfflineRecognizerModelCommand.MissingRightsToInstallRecognizerModel.Title", resourceCulture);
        }
    }

    internal static string InstallOfflineRecognizerModelCommand_ZipFileDidNotContainRecognizerModel_Message {
        get {
            return ResourceManager.GetString("InstallOfflineRecognizerModelCommand.ZipFileDidNotContainRecognizerModel.Message", resourceCulture);
        }
    }

    internal static string InstallOfflineRecognizerModelCommand_ZipFileDidNotContainRecognizerModel_Title {
        get {
            return ResourceManager.GetString("InstallOfflineRecognizerModelCommand.ZipFileDidNotContainRecognizerModel.Title", resourceCulture);
        }
    }

    internal static string LiveRecognition_CouldNotStartLocalRecognizer_Message {
        get {
            return ResourceManager.GetString("LiveRecognition.CouldNotStartLocalRecognizer.Message", resourceCulture);
        }
    }

    internal static string LiveRecognition_CouldNotStartLocalRecognizer_Title {
        get {
            return ResourceManager.GetString("LiveRecognition.CouldNotStartLocalRecognizer.Title", resourceCulture);
        }
    }

    internal static string LiveRecognition_CouldNotStartOnlineRecognizer_Message {
        get {
            return ResourceManager.GetString("LiveRecognition.CouldNotStartOnlineRecognizer.Message", resourceCulture);
        }
    }

    internal static string LiveRecognition_CouldNotStartOnlineRecognizer_Title {
        get {
            return ResourceManager.GetString("LiveRecognition.CouldNotStartOnlineRecognizer.Title", resourceCulture);
        }
    }

    internal static string LiveRecognition_FailedToConnectToMicrophone_Message {
        get {
            return ResourceManager.GetString("LiveRecognition.FailedToConnectToMicrophone.Message", resourceCulture);
        }
    }

    internal static string LiveRecognition_FailedToConnectToMicrophone_Title {
        get {
            return ResourceManager.GetString("LiveRecognition.FailedToConnectToMicrophone.Title", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_FailedToListMicrophones_Message {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.FailedToListMicrophones.Message", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_FailedToListMicrophones_Title {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.FailedToListMicrophones.Title", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_FailedToStartMicrophone_Message {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.FailedToStartMicrophone.Message", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_FailedToStartMicrophone_Title {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.FailedToStartMicrophone.Title", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_MicrophoneNotFound_Warninig {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.MicrophoneNotFound.Warninig", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_RecognitionMicrophoneAdvice_TextBlock {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.RecognitionMicrophoneAdvice.TextBlock", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_SelectYourMicrophone_Title {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.SelectYourMicrophone.Title", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_Step1_ChooseFromList_TextBlock {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.Step1.ChooseFromList.TextBlock", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_Step1_ChooseMicrophone_TextBlock {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.Step1.ChooseMicrophone.TextBlock", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_Step1_RefreshAvailableMicrophones_ToolTip {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.Step1.RefreshAvailableMicrophones.ToolTip", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_Step1_ViewWindowsSettings_ToolTip {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.Step1.ViewWindowsSettings.ToolTip", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_Step2_PlaybackRecording_ToolTip {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.Step2.PlaybackRecording.ToolTip", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_Step2_SaveRecordingToFile_ToolTip {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.Step2.SaveRecordingToFile.ToolTip", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_Step2_StartRecording_ToolTip {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.Step2.StartRecording.ToolTip", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_Step2_StopPlaybackRecording_ToolTip {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.Step2.StopPlaybackRecording.ToolTip", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_Step2_StopRecording_ToolTip {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.Step2.StopRecording.ToolTip", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_Step2_TestMicrophone_TextBlock {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.Step2.TestMicrophone.TextBlock", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_Step2_TestMicrophone_Title {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.Step2.TestMicrophone.Title", resourceCulture);
        }
    }

    internal static string MicrophoneCheckWindow_Title {
        get {
            return ResourceManager.GetString("MicrophoneCheckWindow.Title", resourceCulture);
        }
    }

    internal static string MouseGridWindow_Title {
        get {
            return ResourceManager.GetString("MouseGridWindow.Title", resourceCulture);
        }
    }

    internal static string MouseMove_Name_Absolute {
        get {
            return ResourceManager.GetString("MouseMove.Name.Absolute", resourceCulture);
        }
    }

    internal static string MouseMove_Name_Relative {
        get {
            return ResourceManager.GetString("MouseMove.Name.Relative", resourceCulture);
        }
    }

    internal static string MouseMove_Tooltip_Absolute {
        get {
            return ResourceManager.GetString("MouseMove.Tooltip.Absolute", resourceCulture);
        }
    }

    internal static string MouseMove_Tooltip_Relative {
        get {
            return ResourceManager.GetString("MouseMove.Tooltip.Relative", resourceCulture);
        }
    }

    internal static string MousePress_Name_LeftClick {
        get {
            return ResourceManager.GetString("MousePress.Name.LeftClick", resourceCulture);
        }
    }

    internal static string MousePress_Name_LeftDoubleClick {
        get {
            return ResourceManager.GetString("MousePress.Name.LeftDoubleClick", resourceCulture);
        }
    }

    internal static string MousePress_Name_LeftDown {
        get {
            return ResourceManager.GetString("MousePress.Name.LeftDown", resourceCulture);
        }
    }

    internal static string MousePress_Name_LeftUp {
        get {
            return ResourceManager.GetString("MousePress.Name.LeftUp", resourceCulture);
        }
    }

    internal static string MousePress_Name_MiddleClick {
        get {
            return ResourceManager.GetString("MousePress.Name.MiddleClick", resourceCulture);
        }
    }

    internal static string MousePress_Name_MiddleDoubleClick {
        get {
            return ResourceManager.GetString("MousePress.Name.MiddleDoubleClick", resourceCulture);
        }
    }

    internal static string MousePress_Name_MiddleDown {
        get {
            return ResourceManager.GetString("MousePress.Name.MiddleDown", resourceCulture);
        }
    }

    internal static string MousePress_Name_MiddleUp {
        get {
            return ResourceManager.GetString("MousePress.Name.MiddleUp", resourceCulture);
        }
    }

    internal static string MousePress_Name_RightClick {
        get {
            return ResourceManager.GetString("MousePress.Name.RightClick", resourceCulture);
        }
    }

    internal static string MousePress_Name_RightDoubleClick {
        get {
            return ResourceManager.GetString("MousePress.Name.RightDoubleClick", resourceCulture);
        }
    }

    internal static string MousePress_Name_RightDown {
        get {
            return ResourceManager.GetString("MousePress.Name.RightDown", resourceCulture);
        }
    }

    internal static string MousePress_Name_RightUp {
        get {
            return ResourceManager.GetString("MousePress.Name.RightUp", resourceCulture);
        }
    }

    internal static string MousePress_Name_XClick {
        get {
            return ResourceManager.GetString("MousePress.Name.XClick", resourceCulture);
        }
    }

    internal static string MousePress_Name_XDoubleClick {
        get {
            return ResourceManager.GetString("MousePress.Name.XDoubleClick", resourceCulture);
        }
    }

    internal static string MousePress_Name_XDown {
        get {
            return ResourceManager.GetString("MousePress.Name.XDown", resourceCulture);
        }
    }

    internal static string MousePress_Name_XUp {
        get {
            return ResourceManager.GetString("MousePress.Name.XUp", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_LeftClick {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.LeftClick", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_LeftDoubleClick {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.LeftDoubleClick", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_LeftDown {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.LeftDown", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_LeftUp {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.LeftUp", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_MiddleClick {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.MiddleClick", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_MiddleDoubleClick {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.MiddleDoubleClick", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_MiddleDown {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.MiddleDown", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_MiddleUp {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.MiddleUp", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_RightClick {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.RightClick", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_RightDoubleClick {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.RightDoubleClick", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_RightDown {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.RightDown", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_RightUp {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.RightUp", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_XClick {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.XClick", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_XDoubleClick {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.XDoubleClick", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_XDown {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.XDown", resourceCulture);
        }
    }

    internal static string MousePress_Tooltip_XUp {
        get {
            return ResourceManager.GetString("MousePress.Tooltip.XUp", resourceCulture);
        }
    }

    internal static string MouseScroll_Name_Down {
        get {
            return ResourceManager.GetString("MouseScroll.Name.Down", resourceCulture);
        }
    }

    internal static string MouseScroll_Name_Horizontal {
        get {
            return ResourceManager.GetString("MouseScroll.Name.Horizontal", resourceCulture);
        }
    }

    internal static string MouseScroll_Name_Left {
        get {
            return ResourceManager.GetString("MouseScroll.Name.Left", resourceCulture);
        }
    }

    internal static string MouseScroll_Name_Right {
        get {
            return ResourceManager.GetString("MouseScroll.Name.Right", resourceCulture);
        }
    }

    internal static string MouseScroll_Name_Up {
        get {
            return ResourceManager.GetString("MouseScroll.Name.Up", resourceCulture);
        }
    }

    internal static string MouseScroll_Name_Vertical {
        get {
            return ResourceManager.GetString("MouseScroll.Name.Vertical", resourceCulture);
        }
    }

    internal static string MouseScroll_Tooltip_Down {
        get {
            return ResourceManager.GetString("MouseScroll.Tooltip.Down", resourceCulture);
        }
    }

    internal static string MouseScroll_Tooltip_Horizontal {
        get {
            return ResourceManager.GetString("MouseScroll.Tooltip.Horizontal", resourceCulture);
        }
    }

    internal static string MouseScroll_Tooltip_Left {
        get {
            return ResourceManager.GetString("MouseScroll.Tooltip.Left", resourceCulture);
        }
    }

    internal static string MouseScroll_Tooltip_Right {
        get {
            return ResourceManager.GetString("MouseScroll.Tooltip.Right", resourceCulture);
        }
    }

    internal static string MouseScroll_Tooltip_Up {
        get {
            return ResourceManager.GetString("MouseScroll.Tooltip.Up", resourceCulture);
        }
    }

    internal static string MouseScroll_Tooltip_Vertical {
        get {
            return ResourceManager.GetString("MouseScroll.Tooltip.Vertical", resourceCulture);
        }
    }

    internal static string OnlineRecognizerClient_LoginFailed_Message {
        get {
            return ResourceManager.GetString("OnlineRecognizerClient.LoginFailed.Message", resourceCulture);
        }
    }

    internal static string OnlineRecognizerClient_LoginFailed_Title {
        get {
            return ResourceManager.GetString("OnlineRecognizerClient.LoginFailed.Title", resourceCulture);
        }
    }

    internal static string PrivacyPolicyDeleteRecordingsDialog_Message {
        get {
            return ResourceManager.GetString("PrivacyPolicyDeleteRecordingsDialog.Message", resourceCulture);
        }
    }

    internal static string PrivacyPolicyDeleteRecordingsDialog_Question {
        get {
            return ResourceManager.GetString("PrivacyPolicyDeleteRecordingsDialog.Question", resourceCulture);
        }
    }

    internal static string PrivacyPolicyWindow_Consent_Description {
        get {
            return ResourceManager.GetString("PrivacyPolicyWindow.Consent.Description", resourceCulture);
        }
    }

    internal static string PrivacyPolicyWindow_DataForPersonalUsage_Description {
        get {
            return ResourceManager.GetString("PrivacyPolicyWindow.DataForPersonalUsage.Description", resourceCulture);
        }
    }

    internal static string PrivacyPolicyWindow_DataToImproveTheSystem_Description {
        get {
            return ResourceManager.GetString("PrivacyPolicyWindow.DataToImproveTheSystem.Description", resourceCulture);
        }
    }

    internal static string PrivacyPolicyWindow_DownloadError {
        get {
            return ResourceManager.GetString("PrivacyPolicyWindow.DownloadError", resourceCulture);
        }
    }

    internal static string PrivacyPolicyWindow_Header {
        get {
            return ResourceManager.GetString("PrivacyPolicyWindow.Header", resourceCulture);
        }
    }

    internal static string PrivacyPolicyWindow_Language {
        get {
            return ResourceManager.GetString("PrivacyPolicyWindow.Language", resourceCulture);
        }
    }

    internal static string PrivacyPolicyWindow_ManagedBy {
        get {
            return ResourceManager.GetString("PrivacyPolicyWindow.ManagedBy", resourceCulture);
        }
    }

    internal static string PrivacyPolicyWindow_Necessary_Description {
        get {
            return ResourceManager.GetString("PrivacyPolicyWindow.Necessary.Description", resourceCulture);
        }
    }

    internal static string PrivacyPolicyWindow_Necessary_Title {
        get {
            return ResourceManager.GetString("PrivacyPolicyWindow.Necessary.Title", resourceCulture);
        }
    }

    internal static string PrivacyPolicyWindow_Released {
        get {
            return ResourceManager.GetString("PrivacyPolicyWindow.Released", resourceCulture);
        }
    }

    internal static string PrivacyPolicyWindow_Title {
        get {
            return ResourceManager.GetString("PrivacyPolicyWindow.Title", resourceCulture);
        }
    }

    internal static string PrivacyPolicyWindow_UploadError {
        get {
            return ResourceManager.GetString("PrivacyPolicyWindow.UploadError", resourceCulture);
        }
    }

    internal static string RecognitionUtteranceHistoryView_CopyAllItems_Title {
        get {
            return ResourceManager.GetString("RecognitionUtteranceHistoryView.CopyAllItems.Title", resourceCulture);
        }
    }

    internal static string RecognitionUtteranceHistoryView_CopySelectedItems_Title {
        get {
            return ResourceManager.GetString("RecognitionUtteranceHistoryView.CopySelectedItems.Title", resourceCulture);
        }
    }

    internal static string RecognitionUtteranceHistoryView_OrderDescending_Title {
        get {
            return ResourceManager.GetString("RecognitionUtteranceHistoryView.OrderDescending.Title", resourceCulture);
        }
    }

    internal static string RecognitionUtteranceHistoryView_OrderDescending_ToolTip {
        get {
            return ResourceManager.GetString("RecognitionUtteranceHistoryView.OrderDescending.ToolTip", resourceCulture);
        }
    }

    internal static string RecognitionUtteranceHistoryView_SaveAllItems_Title {
        get {
            return ResourceManager.GetString("RecognitionUtteranceHistoryView.SaveAllItems.Title", resourceCulture);
        }
    }

    internal static string RecognitionUtteranceHistoryView_SaveSelectedItems_Title {
        get {
            return ResourceManager.GetString("RecognitionUtteranceHistoryView.SaveSelectedItems.Title", resourceCulture);
        }
    }

    internal static string RecognizeFromAudioFile_AudioFileTextBox_Hint {
        get {
            return ResourceManager.GetString("RecognizeFromAudioFile.AudioFileTextBox.Hint", resourceCulture);
        }
    }

    internal static string RecognizeFromAudioFile_ExportAudioFileRecognitionToClipboard_ToolTip {
        get {
            return ResourceManager.GetString("RecognizeFromAudioFile.ExportAudioFileRecognitionToClipboard.ToolTip", resourceCulture);
        }
    }

    internal static string RecognizeFromAudioFile_ExportAudioFileRecognitionToCsv_Title {
        get {
            return ResourceManager.GetString("RecognizeFromAudioFile.ExportAudioFileRecognitionToCsv.Title", resourceCulture);
        }
    }

    internal static string RecognizeFromAudioFile_ExportAudioFileRecognitionToSrt_Title {
        get {
            return ResourceManager.GetString("RecognizeFromAudioFile.ExportAudioFileRecognitionToSrt.Title", resourceCulture);
        }
    }

    internal static string RecognizeFromAudioFile_ExportAudioFileRecognitionToText_Title {
        get {
            return ResourceManager.GetString("RecognizeFromAudioFile.ExportAudioFileRecognitionToText.Title", resourceCulture);
        }
    }

    internal static string RecognizeFromAudioFile_ExportAudioFileRecognitionToVtt_Title {
        get {
            return ResourceManager.GetString("RecognizeFromAudioFile.ExportAudioFileRecognitionToVtt.Title", resourceCulture);
        }
    }

    internal static string RecognizeFromAudioFile_RecognitionHistoryTextBox_Hint {
        get {
            return ResourceManager.GetString("RecognizeFromAudioFile.RecognitionHistoryTextBox.Hint", resourceCulture);
        }
    }

    internal static string RecognizeFromAudioFile_SelectFile_Title {
        get {
            return ResourceManager.GetString("RecognizeFromAudioFile.SelectFile.Title", resourceCulture);
        }
    }

    internal static string RecognizeFromAudioFile_StartRecognizeFromFile_Title {
        get {
            return ResourceManager.GetString("RecognizeFromAudioFile.StartRecognizeFromFile.Title", resourceCulture);
        }
    }

    internal static string RecognizeFromFile_CouldNotStartLocalRecognizer_Message {
        get {
            return ResourceManager.GetString("RecognizeFromFile.CouldNotStartLocalRecognizer.Message", resourceCulture);
        }
    }

    internal static string RecognizeFromFile_CouldNotStartLocalRecognizer_Title {
        get {
            return ResourceManager.GetString("RecognizeFromFile.CouldNotStartLocalRecognizer.Title", resourceCulture);
        }
    }

    internal static string RecognizeFromFile_CouldNotStartOnlineRecognizer_Message {
        get {
            return ResourceManager.GetString("RecognizeFromFile.CouldNotStartOnlineRecognizer.Message", resourceCulture);
        }
    }

    internal static string RecognizeFromFile_CouldNotStartOnlineRecognizer_Title {
        get {
            return ResourceManager.GetString("RecognizeFromFile.CouldNotStartOnlineRecognizer.Title", resourceCulture);
        }
    }

    internal static string RecognizeFromFile_UnsupportedAudioFile_Message {
        get {
            return ResourceManager.GetString("RecognizeFromFile.UnsupportedAudioFile.Message", resourceCulture);
        }
    }

    internal static string RecognizeFromFile_UnsupportedAudioFile_Title {
        get {
            return ResourceManager.GetString("RecognizeFromFile.UnsupportedAudioFile.Title", resourceCulture);
        }
    }

    internal static string RecognizerModelManager_DoYouWantToDeleteModel_Message {
        get {
            return ResourceManager.GetString("RecognizerModelManager.DoYouWantToDeleteModel.Message", resourceCulture);
        }
    }

    internal static string RecognizerModelManager_DoYouWantToDeleteModel_Title {
        get {
            return ResourceManager.GetString("RecognizerModelManager.DoYouWantToDeleteModel.Title", resourceCulture);
        }
    }

    internal static string RecognizerModelManager_FailedToDeleteModel_Message {
        get {
            return ResourceManager.GetString("RecognizerModelManager.FailedToDeleteModel.Message", resourceCulture);
        }
    }

    internal static string RecognizerModelManager_FailedToDeleteModel_Title {
        get {
            return ResourceManager.GetString("RecognizerModelManager.FailedToDeleteModel.Title", resourceCulture);
        }
    }

    internal static string ReportWordView_AudioRecording_Example {
        get {
            return ResourceManager.GetString("ReportWordView.AudioRecording.Example", resourceCulture);
        }
    }

    internal static string ReportWordView_AudioRecording_Instruction {
        get {
            return ResourceManager.GetString("ReportWordView.AudioRecording.Instruction", resourceCulture);
        }
    }

    internal static string ReportWordView_AudioRecording_Title {
        get {
            return ResourceManager.GetString("ReportWordView.AudioRecording.Title", resourceCulture);
        }
    }

    internal static string ReportWordView_CannotReportWord {
        get {
            return ResourceManager.GetString("ReportWordView.CannotReportWord", resourceCulture);
        }
    }

    internal static string ReportWordView_Comment_Hint {
        get {
            return ResourceManager.GetString("ReportWordView.Comment.Hint", resourceCulture);
        }
    }

    internal static string ReportWordView_Comment_Title {
        get {
            return ResourceManager.GetString("ReportWordView.Comment.Title", resourceCulture);
        }
    }

    internal static string ReportWordView_Misrecognition_Hint {
        get {
            return ResourceManager.GetString("ReportWordView.Misrecognition.Hint", resourceCulture);
        }
    }

    internal static string ReportWordView_Misrecognition_Title {
        get {
            return ResourceManager.GetString("ReportWordView.Misrecognition.Title", resourceCulture);
        }
    }

    internal static string ReportWordView_PrivacyPolicy_Language {
        get {
            return ResourceManager.GetString("ReportWordView.PrivacyPolicy.Language", resourceCulture);
        }
    }

    internal static string ReportWordView_PrivacyPolicy_Released {
        get {
            return ResourceManager.GetString("ReportWordView.PrivacyPolicy.Released", resourceCulture);
        }
    }

    internal static string ReportWordView_PrivacyPolicy_Title {
        get {
            return ResourceManager.GetString("ReportWordView.PrivacyPolicy.Title", resourceCulture);
        }
    }

    internal static string ReportWordView_Report {
        get {
            return ResourceManager.GetString("ReportWordView.Report", resourceCulture);
        }
    }

    internal static string ReportWordView_ReportFailed_Message {
        get {
            return ResourceManager.GetString("ReportWordView.ReportFailed.Message", resourceCulture);
        }
    }

    internal static string ReportWordView_ReportFailed_Title {
        get {
            return ResourceManager.GetString("ReportWordView.ReportFailed.Title", resourceCulture);
        }
    }

    internal static string ReportWordView_Required {
        get {
            return ResourceManager.GetString("ReportWordView.Required", resourceCulture);
        }
    }

    internal static string ReportWordView_Sentences_Hint {
        get {
            return ResourceManager.GetString("ReportWordView.Sentences.Hint", resourceCulture);
        }
    }

    internal static string ReportWordView_Sentences_Title {
        get {
            return ResourceManager.GetString("ReportWordView.Sentences.Title", resourceCulture);
        }
    }

    internal static string ReportWordView_Word_Hint {
        get {
            return ResourceManager.GetString("ReportWordView.Word.Hint", resourceCulture);
        }
    }

    internal static string ReportWordView_Word_Title {
        get {
            return ResourceManager.GetString("ReportWordView.Word.Title", resourceCulture);
        }
    }

    internal static string ReportWordView_Word_ToolTip {
        get {
            return ResourceManager.GetString("ReportWordView.Word.ToolTip", resourceCulture);
        }
    }

    internal static string ReportWordView_WordReported {
        get {
            return ResourceManager.GetString("ReportWordView.WordReported", resourceCulture);
        }
    }

    internal static string SettingsWindow_Commands_UnsavedChanges_Message {
        get {
            return ResourceManager.GetString("SettingsWindow.Commands.UnsavedChanges.Message", resourceCulture);
        }
    }

    internal static string SettingsWindow_Commands_UnsavedChanges_Title {
        get {
            return ResourceManager.GetString("SettingsWindow.Commands.UnsavedChanges.Title", resourceCulture);
        }
    }

    internal static string SettingsWindow_Menu_About_Title {
        get {
            return ResourceManager.GetString("SettingsWindow.Menu.About.Title", resourceCulture);
        }
    }

    internal static string SettingsWindow_Menu_AcousticPronunciation_Title {
        get {
            return ResourceManager.GetString("SettingsWindow.Menu.AcousticPronunciation.Title", resourceCulture);
        }
    }

    internal static string SettingsWindow_Menu_RecognizedUtterances_Title {
        get {
            return ResourceManager.GetString("SettingsWindow.Menu.RecognizedUtterances.Title", resourceCulture);
        }
    }

    internal static string SettingsWindow_Menu_RecognizeFromAudioFile_Title {
        get {
            return ResourceManager.GetString("SettingsWindow.Menu.RecognizeFromAudioFile.Title", resourceCulture);
        }
    }

    internal static string SettingsWindow_Menu_ReportWord_Title {
        get {
            return ResourceManager.GetString("SettingsWindow.Menu.ReportWord.Title", resourceCulture);
        }
    }

    internal static string SettingsWindow_Menu_Shortcuts_Title {
        get {
            return ResourceManager.GetString("SettingsWindow.Menu.Shortcuts.Title", resourceCulture);
        }
    }

    internal static string SettingsWindow_Menu_SpeechCommands_Title {
        get {
            return ResourceManager.GetString("SettingsWindow.Menu.SpeechCommands.Title", resourceCulture);
        }
    }

    internal static string SettingsWindow_Menu_TextBoxSupport_Title {
        get {
            return ResourceManager.GetString("SettingsWindow.Menu.TextBoxSupport.Title", resourceCulture);
        }
    }

    internal static string SettingsWindow_Menu_TextTransfer_Title {
        get {
            return ResourceManager.GetString("SettingsWindow.Menu.TextTransfer.Title", resourceCulture);
        }
    }

    internal static string SettingsWindow_Menu_User_Title {
        get {
            return ResourceManager.GetString("SettingsWindow.Menu.User.Title", resourceCulture);
        }
    }

    internal static string SettingsWindow_Title {
        get {
            return ResourceManager.GetString("SettingsWindow.Title", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_AddShortcut_Button {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.AddShortcut.Button", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_Description_TextBlock {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.Description.TextBlock", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_Dictaphones_TextBlock {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.Dictaphones.TextBlock", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_Grundig_InitializationFailed {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.Grundig.InitializationFailed", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_Grundig_NotInstalled {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.Grundig.NotInstalled", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_Grundig_TextBlock {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.Grundig.TextBlock", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_Keyboard_TextBlock {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.Keyboard.TextBlock", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_Olympus_InitializationFailed {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.Olympus.InitializationFailed", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_Olympus_TextBlock {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.Olympus.TextBlock", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_PhillipsSpeechMike_InitializationFailed {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.PhillipsSpeechMike.InitializationFailed", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_PhillipsSpeechMike_TextBlock {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.PhillipsSpeechMike.TextBlock", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_PushToTalk_Description {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.PushToTalk.Description", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_PushToTalk_TextBlock {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.PushToTalk.TextBlock", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_ShortcutInUse {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.ShortcutInUse", resourceCulture);
        }
    }

    internal static string ShortcutAdministrationView_TextFieldLock_TextBlock {
        get {
            return ResourceManager.GetString("ShortcutAdministrationView.TextFieldLock.TextBlock", resourceCulture);
        }
    }

    internal static string SpeechBar_LanguageModelUnavailable_Title {
        get {
            return ResourceManager.GetString("SpeechBar.LanguageModelUnavailable.Title", resourceCulture);
        }
    }

    internal static string SpeechBar_NoConnection_Title {
        get {
            return ResourceManager.GetString("SpeechBar.NoConnection.Title", resourceCulture);
        }
    }

    internal static string SpeechBar_NoConnection_ToolTip {
        get {
            return ResourceManager.GetString("SpeechBar.NoConnection.ToolTip", resourceCulture);
        }
    }

    internal static string SpeechBar_SignIn_Title {
        get {
            return ResourceManager.GetString("SpeechBar.SignIn.Title", resourceCulture);
        }
    }

    internal static string SpeechBar_ThumbButton_Start {
        get {
            return ResourceManager.GetString("SpeechBar.ThumbButton.Start", resourceCulture);
        }
    }

    internal static string SpeechBar_ThumbButton_Stop {
        get {
            return ResourceManager.GetString("SpeechBar.ThumbButton.Stop", resourceCulture);
        }
    }

    internal static string SpeechBar_Title {
        get {
            return ResourceManager.GetString("SpeechBar.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionExecuteCommandView_In10Seconds_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionExecuteCommandView.In10Seconds.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionExecuteCommandView_In30Seconds_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionExecuteCommandView.In30Seconds.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionExecuteCommandView_In3Seconds_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionExecuteCommandView.In3Seconds.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionExecuteCommandView_In5Seconds_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionExecuteCommandView.In5Seconds.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionExecuteCommandView_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionExecuteCommandView.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionKeypressView_Dropdown_Hint {
        get {
            return ResourceManager.GetString("SpeechCommandActionKeypressView.Dropdown.Hint", resourceCulture);
        }
    }

    internal static string SpeechCommandActionKeypressView_Key_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionKeypressView.Key.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionKeypressView_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionKeypressView.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionMouseMoveView_MoveMouse_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionMouseMoveView.MoveMouse.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionMouseMoveView_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionMouseMoveView.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionMousepressView_Button_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionMousepressView.Button.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionMousepressView_OtherMouseButton_HelpText {
        get {
            return ResourceManager.GetString("SpeechCommandActionMousepressView.OtherMouseButton.HelpText", resourceCulture);
        }
    }

    internal static string SpeechCommandActionMousepressView_OtherMouseButton_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionMousepressView.OtherMouseButton.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionMousepressView_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionMousepressView.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionMouseScrollView_Amount_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionMouseScrollView.Amount.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionMouseScrollView_Direction_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionMouseScrollView.Direction.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionMouseScrollView_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionMouseScrollView.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionRunView_Application_Hint {
        get {
            return ResourceManager.GetString("SpeechCommandActionRunView.Application.Hint", resourceCulture);
        }
    }

    internal static string SpeechCommandActionRunView_Arguments_Hint {
        get {
            return ResourceManager.GetString("SpeechCommandActionRunView.Arguments.Hint", resourceCulture);
        }
    }

    internal static string SpeechCommandActionRunView_Arguments_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionRunView.Arguments.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionRunView_Run_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionRunView.Run.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionRunView_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionRunView.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionShortcutView_MainKey_Hint {
        get {
            return ResourceManager.GetString("SpeechCommandActionShortcutView.MainKey.Hint", resourceCulture);
        }
    }

    internal static string SpeechCommandActionShortcutView_MainKey_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionShortcutView.MainKey.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionShortcutView_Modifiers_HelpText {
        get {
            return ResourceManager.GetString("SpeechCommandActionShortcutView.Modifiers.HelpText", resourceCulture);
        }
    }

    internal static string SpeechCommandActionShortcutView_Modifiers_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionShortcutView.Modifiers.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionShortcutView_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionShortcutView.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionTextView_Text_Hint {
        get {
            return ResourceManager.GetString("SpeechCommandActionTextView.Text.Hint", resourceCulture);
        }
    }

    internal static string SpeechCommandActionTextView_Text_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionTextView.Text.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionTextView_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionTextView.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionWaitView_Time_Days {
        get {
            return ResourceManager.GetString("SpeechCommandActionWaitView.Time.Days", resourceCulture);
        }
    }

    internal static string SpeechCommandActionWaitView_Time_Hours {
        get {
            return ResourceManager.GetString("SpeechCommandActionWaitView.Time.Hours", resourceCulture);
        }
    }

    internal static string SpeechCommandActionWaitView_Time_Milliseconds {
        get {
            return ResourceManager.GetString("SpeechCommandActionWaitView.Time.Milliseconds", resourceCulture);
        }
    }

    internal static string SpeechCommandActionWaitView_Time_Minutes {
        get {
            return ResourceManager.GetString("SpeechCommandActionWaitView.Time.Minutes", resourceCulture);
        }
    }

    internal static string SpeechCommandActionWaitView_Time_Seconds {
        get {
            return ResourceManager.GetString("SpeechCommandActionWaitView.Time.Seconds", resourceCulture);
        }
    }

    internal static string SpeechCommandActionWaitView_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionWaitView.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandActionWaitView_WaitingTime_Error_TextBlock {
        get {
            return ResourceManager.GetString("SpeechCommandActionWaitView.WaitingTime.Error.TextBlock", resourceCulture);
        }
    }

    internal static string SpeechCommandActionWaitView_WaitingTime_Title {
        get {
            return ResourceManager.GetString("SpeechCommandActionWaitView.WaitingTime.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandDeleteView_No_Title {
        get {
            return ResourceManager.GetString("SpeechCommandDeleteView.No.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandDeleteView_Part1_Message {
        get {
            return ResourceManager.GetString("SpeechCommandDeleteView.Part1.Message", resourceCulture);
        }
    }

    internal static string SpeechCommandDeleteView_Part2_Message {
        get {
            return ResourceManager.GetString("SpeechCommandDeleteView.Part2.Message", resourceCulture);
        }
    }

    internal static string SpeechCommandDeleteView_Yes_Title {
        get {
            return ResourceManager.GetString("SpeechCommandDeleteView.Yes.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandExportView_NumberOfChosenSpeechCommands_Title {
        get {
            return ResourceManager.GetString("SpeechCommandExportView.NumberOfChosenSpeechCommands.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandExportView_SaveToFile_Button {
        get {
            return ResourceManager.GetString("SpeechCommandExportView.SaveToFile.Button", resourceCulture);
        }
    }

    internal static string SpeechCommandImportView_Button_ReadFromFile_Title {
        get {
            return ResourceManager.GetString("SpeechCommandImportView.Button.ReadFromFile.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandImportView_NumberOfNewSpeechCommands_Title {
        get {
            return ResourceManager.GetString("SpeechCommandImportView.NumberOfNewSpeechCommands.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_Button_CreateNewSpeechCommand_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.Button.CreateNewSpeechCommand.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_Button_SaveChanges_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.Button.SaveChanges.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_CommandGroup_BuiltIn_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.CommandGroup.BuiltIn.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_CommandGroup_FailedToSave_Message {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.CommandGroup.FailedToSave.Message", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_CommandGroup_FailedToSave_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.CommandGroup.FailedToSave.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_CommandGroup_ForLanguageModel_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.CommandGroup.ForLanguageModel.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_CommandGroup_Group_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.CommandGroup.Group.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_CommandGroup_LanguageModel_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.CommandGroup.LanguageModel.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_CommandGroup_Personal_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.CommandGroup.Personal.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_CommandGroup_PersonalLanguageModel_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.CommandGroup.PersonalLanguageModel.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_Menu_Export_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.Menu.Export.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_Menu_Help_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.Menu.Help.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_Menu_Import_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.Menu.Import.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsAdministrationView_Name_Hint_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsAdministrationView.Name.Hint.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandsIntroductionView_Introduction_TextBlock {
        get {
            return ResourceManager.GetString("SpeechCommandsIntroductionView.Introduction.TextBlock", resourceCulture);
        }
    }

    internal static string SpeechCommandsIntroductionView_Introduction_Title {
        get {
            return ResourceManager.GetString("SpeechCommandsIntroductionView.Introduction.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_AddAction_Button_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.AddAction.Button.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_AddApplication_Button_ToolTip {
        get {
            return ResourceManager.GetString("SpeechCommandView.AddApplication.Button.ToolTip", resourceCulture);
        }
    }

    internal static string SpeechCommandView_AddTrigger_Button_ToolTip {
        get {
            return ResourceManager.GetString("SpeechCommandView.AddTrigger.Button.ToolTip", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Advanced_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.Advanced.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Applications_Hint {
        get {
            return ResourceManager.GetString("SpeechCommandView.Applications.Hint", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_AddAudio {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.AddAudio", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_AddText {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.AddText", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_Delete {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.Delete", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_EmptyRecording {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.EmptyRecording", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_Import {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.Import", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_ImportError {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.ImportError", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_Interrupted {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.Interrupted", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_InvalidFormat {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.InvalidFormat", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_Label {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.Label", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_Play {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.Play", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_PlayError {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.PlayError", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_Record {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.Record", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_RecordError {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.RecordError", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_Recording {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.Recording", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_StopPlayback {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.StopPlayback", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_StopRecording {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.StopRecording", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Audio_TooLong {
        get {
            return ResourceManager.GetString("SpeechCommandView.Audio.TooLong", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Description_Hint_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.Description.Hint.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Description_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.Description.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Enable_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.Enable.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Enable_ToolTip {
        get {
            return ResourceManager.GetString("SpeechCommandView.Enable.ToolTip", resourceCulture);
        }
    }

    internal static string SpeechCommandView_ExecuteSpeechCommand_Button_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.ExecuteSpeechCommand.Button.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_ExecutionError_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.ExecutionError.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_IdentifyApplication_Button_ToolTip {
        get {
            return ResourceManager.GetString("SpeechCommandView.IdentifyApplication.Button.ToolTip", resourceCulture);
        }
    }

    internal static string SpeechCommandView_IdentifyApplication_Cancel_ToolTip {
        get {
            return ResourceManager.GetString("SpeechCommandView.IdentifyApplication.Cancel.ToolTip", resourceCulture);
        }
    }

    internal static string SpeechCommandView_IdentifyApplication_Waiting {
        get {
            return ResourceManager.GetString("SpeechCommandView.IdentifyApplication.Waiting", resourceCulture);
        }
    }

    internal static string SpeechCommandView_InterruptExecuteSpeechCommand_Button_Description1 {
        get {
            return ResourceManager.GetString("SpeechCommandView.InterruptExecuteSpeechCommand.Button.Description1", resourceCulture);
        }
    }

    internal static string SpeechCommandView_InterruptExecuteSpeechCommand_Button_Description2 {
        get {
            return ResourceManager.GetString("SpeechCommandView.InterruptExecuteSpeechCommand.Button.Description2", resourceCulture);
        }
    }

    internal static string SpeechCommandView_InterruptExecuteSpeechCommand_Button_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.InterruptExecuteSpeechCommand.Button.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_IsApplicationSpecific_Help {
        get {
            return ResourceManager.GetString("SpeechCommandView.IsApplicationSpecific.Help", resourceCulture);
        }
    }

    internal static string SpeechCommandView_IsApplicationSpecific_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.IsApplicationSpecific.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_IsTriggerIsolated_Help {
        get {
            return ResourceManager.GetString("SpeechCommandView.IsTriggerIsolated.Help", resourceCulture);
        }
    }

    internal static string SpeechCommandView_IsTriggerIsolated_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.IsTriggerIsolated.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Name_Hint_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.Name.Hint.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Name_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.Name.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_RemoveApplication_Button_ToolTip {
        get {
            return ResourceManager.GetString("SpeechCommandView.RemoveApplication.Button.ToolTip", resourceCulture);
        }
    }

    internal static string SpeechCommandView_ShowNotificationWhenTriggered_Help {
        get {
            return ResourceManager.GetString("SpeechCommandView.ShowNotificationWhenTriggered.Help", resourceCulture);
        }
    }

    internal static string SpeechCommandView_ShowNotificationWhenTriggered_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.ShowNotificationWhenTriggered.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.Title", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Triggers_Help {
        get {
            return ResourceManager.GetString("SpeechCommandView.Triggers.Help", resourceCulture);
        }
    }

    internal static string SpeechCommandView_Triggers_Title {
        get {
            return ResourceManager.GetString("SpeechCommandView.Triggers.Title", resourceCulture);
        }
    }

    internal static string Startup_SunWinIsAlreadyRunning_Message {
        get {
            return ResourceManager.GetString("Startup.SunWinIsAlreadyRunning.Message", resourceCulture);
        }
    }

    internal static string TextFieldLock_Locked {
        get {
            return ResourceManager.GetString("TextFieldLock.Locked", resourceCulture);
        }
    }

    internal static string TextFieldLock_LockedFallback {
        get {
            return ResourceManager.GetString("TextFieldLock.LockedFallback", resourceCulture);
        }
    }

    internal static string TextFieldLock_MovedToDictationBox {
        get {
            return ResourceManager.GetString("TextFieldLock.MovedToDictationBox", resourceCulture);
        }
    }

    internal static string TextFieldLock_NotAvailableWhileLocked {
        get {
            return ResourceManager.GetString("TextFieldLock.NotAvailableWhileLocked", resourceCulture);
        }
    }

    internal static string TextFieldLock_NoTextFieldToLock {
        get {
            return ResourceManager.GetString("TextFieldLock.NoTextFieldToLock", resourceCulture);
        }
    }

    internal static string TextFieldLock_Released {
        get {
            return ResourceManager.GetString("TextFieldLock.Released", resourceCulture);
        }
    }

    internal static string TextFieldLock_TextFieldUnavailable {
        get {
            return ResourceManager.GetString("TextFieldLock.TextFieldUnavailable", resourceCulture);
        }
    }

    internal static string TextFieldLock_TextFieldUnavailableDictationBox {
        get {
            return ResourceManager.GetString("TextFieldLock.TextFieldUnavailableDictationBox", resourceCulture);
        }
    }

    internal static string TextTransferView_AddNewLine_Title {
        get {
            return ResourceManager.GetString("TextTransferView.AddNewLine.Title", resourceCulture);
        }
    }

    internal static string TextTransferView_AddNewLine_ToolTip {
        get {
            return ResourceManager.GetString("TextTransferView.AddNewLine.ToolTip", resourceCulture);
        }
    }

    internal static string TextTransferView_DictationBox_AlwaysShow_TextBlock {
        get {
            return ResourceManager.GetString("TextTransferView.DictationBox.AlwaysShow.TextBlock", resourceCulture);
        }
    }

    internal static string TextTransferView_DictationBox_AlwaysShow_Title {
        get {
            return ResourceManager.GetString("TextTransferView.DictationBox.AlwaysShow.Title", resourceCulture);
        }
    }

    internal static string TextTransferView_DictationBox_NeverShow_TextBlock {
        get {
            return ResourceManager.GetString("TextTransferView.DictationBox.NeverShow.TextBlock", resourceCulture);
        }
    }

    internal static string TextTransferView_DictationBox_NeverShow_Title {
        get {
            return ResourceManager.GetString("TextTransferView.DictationBox.NeverShow.Title", resourceCulture);
        }
    }

    internal static string TextTransferView_DictationBox_SafeTextFormat_TextBlock {
        get {
            return ResourceManager.GetString("TextTransferView.DictationBox.SafeTextFormat.TextBlock", resourceCulture);
        }
    }

    internal static string TextTransferView_DictationBox_SafeTextFormat_Title {
        get {
            return ResourceManager.GetString("TextTransferView.DictationBox.SafeTextFormat.Title", resourceCulture);
        }
    }

    internal static string TextTransferView_DictationBox_Title {
        get {
            return ResourceManager.GetString("TextTransferView.DictationBox.Title", resourceCulture);
        }
    }

    internal static string TextTransferView_DictationBox_UserFriendly_TextBlock {
        get {
            return ResourceManager.GetString("TextTransferView.DictationBox.UserFriendly.TextBlock", resourceCulture);
        }
    }

    internal static string TextTransferView_DictationBox_UserFriendly_Title {
        get {
            return ResourceManager.GetString("TextTransferView.DictationBox.UserFriendly.Title", resourceCulture);
        }
    }

    internal static string TextTransferView_StopRecognizer_StopImmediately_TextBlock {
        get {
            return ResourceManager.GetString("TextTransferView.StopRecognizer.StopImmediately.TextBlock", resourceCulture);
        }
    }

    internal static string TextTransferView_StopRecognizer_StopImmediately_Title {
        get {
            return ResourceManager.GetString("TextTransferView.StopRecognizer.StopImmediately.Title", resourceCulture);
        }
    }

    internal static string TextTransferView_StopRecognizer_WaitForRecognition_TextBlock {
        get {
            return ResourceManager.GetString("TextTransferView.StopRecognizer.WaitForRecognition.TextBlock", resourceCulture);
        }
    }

    internal static string TextTransferView_StopRecognizer_WaitForRecognition_Title {
        get {
            return ResourceManager.GetString("TextTransferView.StopRecognizer.WaitForRecognition.Title", resourceCulture);
        }
    }

    internal static string TextTransferView_TextTransfer_Clipboard_TextBlock {
        get {
            return ResourceManager.GetString("TextTransferView.TextTransfer.Clipboard.TextBlock", resourceCulture);
        }
    }

    internal static string TextTransferView_TextTransfer_Clipboard_Title {
        get {
            return ResourceManager.GetString("TextTransferView.TextTransfer.Clipboard.Title", resourceCulture);
        }
    }

    internal static string TextTransferView_TextTransfer_KeyboardBuffer_TextBlock {
        get {
            return ResourceManager.GetString("TextTransferView.TextTransfer.KeyboardBuffer.TextBlock", resourceCulture);
        }
    }

    internal static string TextTransferView_TextTransfer_KeyboardBuffer_Title {
        get {
            return ResourceManager.GetString("TextTransferView.TextTransfer.KeyboardBuffer.Title", resourceCulture);
        }
    }

    internal static string TextTransferView_TextTransfer_SpecialTransfer_MicrosoftOffice_ToolTip {
        get {
            return ResourceManager.GetString("TextTransferView.TextTransfer.SpecialTransfer.MicrosoftOffice.ToolTip", resourceCulture);
        }
    }

    internal static string TextTransferView_TextTransfer_SpecialTransfer_Title {
        get {
            return ResourceManager.GetString("TextTransferView.TextTransfer.SpecialTransfer.Title", resourceCulture);
        }
    }

    internal static string TextTransferView_TextTransfer_StopRecognizer_Title {
        get {
            return ResourceManager.GetString("TextTransferView.TextTransfer.StopRecognizer.Title", resourceCulture);
        }
    }

    internal static string TextTransferView_TextTransfer_Title {
        get {
            return ResourceManager.GetString("TextTransferView.TextTransfer.Title", resourceCulture);
        }
    }

    internal static string UpdateAvailableWindow_AdminRightsRequired_TextBlock {
        get {
            return ResourceManager.GetString("UpdateAvailableWindow.AdminRightsRequired.TextBlock", resourceCulture);
        }
    }

    internal static string UpdateAvailableWindow_ContactAdmin_TextBlock {
        get {
            return ResourceManager.GetString("UpdateAvailableWindow.ContactAdmin.TextBlock", resourceCulture);
        }
    }

    internal static string UpdateAvailableWindow_Update_Button {
        get {
            return ResourceManager.GetString("UpdateAvailableWindow.Update.Button", resourceCulture);
        }
    }

    internal static string UpdateAvailableWindow_UpdateMibevexToLatest_TextBlock {
        get {
            return ResourceManager.GetString("UpdateAvailableWindow.UpdateMibevexToLatest.TextBlock", resourceCulture);
        }
    }

    internal static string UpdateAvailableWindow_UpdateIsMandatory_TextBlock {
        get {
            return ResourceManager.GetString("UpdateAvailableWindow.UpdateIsMandatory.TextBlock", resourceCulture);
        }
    }

    internal static string UpdateAvailableWindow_Version {
        get {
            return ResourceManager.GetString("UpdateAvailableWindow.Version", resourceCulture);
        }
    }

    internal static string UpdateAvailableWindow_Window_Title {
        get {
            return ResourceManager.GetString("UpdateAvailableWindow.Window.Title", resourceCulture);
        }
    }

    internal static string UserView_DisplayLanguage {
        get {
            return ResourceManager.GetString("UserView.DisplayLanguage", resourceCulture);
        }
    }

    internal static string UserView_EnableSpeechCommandPopupNotification_Title {
        get {
            return ResourceManager.GetString("UserView.EnableSpeechCommandPopupNotification.Title", resourceCulture);
        }
    }

    internal static string UserView_EnableSpeechCommandPopupNotification_ToolTip {
        get {
            return ResourceManager.GetString("UserView.EnableSpeechCommandPopupNotification.ToolTip", resourceCulture);
        }
    }

    internal static string UserView_LanguageModel {
        get {
            return ResourceManager.GetString("UserView.LanguageModel", resourceCulture);
        }
    }

    internal static string UserView_LanguageModel_Button_ToolTip {
        get {
            return ResourceManager.GetString("UserView.LanguageModel.Button.ToolTip", resourceCulture);
        }
    }

    internal static string UserView_LanguageModel_NoneAvailable {
        get {
            return ResourceManager.GetString("UserView.LanguageModel.NoneAvailable", resourceCulture);
        }
    }

    internal static string UserView_LanguageModel_Option_AddLanguageModel {
        get {
            return ResourceManager.GetString("UserView.LanguageModel.Option.AddLanguageModel", resourceCulture);
        }
    }

    internal static string UserView_Limitations_MouseGrid {
        get {
            return ResourceManager.GetString("UserView.Limitations.MouseGrid", resourceCulture);
        }
    }

    internal static string UserView_Limitations_StartCommand {
        get {
            return ResourceManager.GetString("UserView.Limitations.StartCommand", resourceCulture);
        }
    }

    internal static string UserView_Limitations_Title {
        get {
            return ResourceManager.GetString("UserView.Limitations.Title", resourceCulture);
        }
    }

    internal static string UserView_LogOut_ToolTip {
        get {
            return ResourceManager.GetString("UserView.LogOut.ToolTip", resourceCulture);
        }
    }

    internal static string UserView_Microphone {
        get {
            return ResourceManager.GetString("UserView.Microphone", resourceCulture);
        }
    }

    internal static string UserView_Microphone_Button_ToolTip {
        get {
            return ResourceManager.GetString("UserView.Microphone.Button.ToolTip", resourceCulture);
        }
    }

    internal static string UserView_ShowPrivacyPolicy_Title {
        get {
            return ResourceManager.GetString("UserView.ShowPrivacyPolicy.Title", resourceCulture);
        }
    }

    internal static string UserView_ShowToolbar_Title {
        get {
            return ResourceManager.GetString("UserView.ShowToolbar.Title", resourceCulture);
        }
    }

    internal static string UserView_ShowToolbar_ToolTip {
        get {
            return ResourceManager.GetString("UserView.ShowToolbar.ToolTip", resourceCulture);
        }
    }

    internal static string UserView_SignIn_Button {
        get {
            return ResourceManager.GetString("UserView.SignIn.Button", resourceCulture);
        }
    }

    internal static string UserView_StartMibevexOnBootUp_Title {
        get {
            return ResourceManager.GetString("UserView.StartMibevexOnBootUp.Title", resourceCulture);
        }
    }

    internal static string UserView_StartMibevexOnBootUp_ToolTip {
        get {
            return ResourceManager.GetString("UserView.StartMibevexOnBootUp.ToolTip", resourceCulture);
        }
    }

    internal static string UserView_UserName {
        get {
            return ResourceManager.GetString("UserView.UserName", resourceCulture);
        }
    }

    internal static string UserView_UseStartCommand_Title {
        get {
            return ResourceManager.GetString("UserView.UseStartCommand.Title", resourceCulture);
        }
    }

    internal static string UserView_UseStartCommand_ToolTip {
        get {
            return ResourceManager.GetString("UserView.UseStartCommand.ToolTip", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_ACCEPT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.ACCEPT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_ADD {
        get {
            return ResourceManager.GetString("VirtualKey.Name.ADD", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_APPS {
        get {
            return ResourceManager.GetString("VirtualKey.Name.APPS", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_ATTN {
        get {
            return ResourceManager.GetString("VirtualKey.Name.ATTN", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_BACK {
        get {
            return ResourceManager.GetString("VirtualKey.Name.BACK", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_BROWSER_BACK {
        get {
            return ResourceManager.GetString("VirtualKey.Name.BROWSER_BACK", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_BROWSER_FAVORITES {
        get {
            return ResourceManager.GetString("VirtualKey.Name.BROWSER_FAVORITES", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_BROWSER_FORWARD {
        get {
            return ResourceManager.GetString("VirtualKey.Name.BROWSER_FORWARD", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_BROWSER_HOME {
        get {
            return ResourceManager.GetString("VirtualKey.Name.BROWSER_HOME", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_BROWSER_REFRESH {
        get {
            return ResourceManager.GetString("VirtualKey.Name.BROWSER_REFRESH", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_BROWSER_SEARCH {
        get {
            return ResourceManager.GetString("VirtualKey.Name.BROWSER_SEARCH", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_BROWSER_STOP {
        get {
            return ResourceManager.GetString("VirtualKey.Name.BROWSER_STOP", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_CANCEL {
        get {
            return ResourceManager.GetString("VirtualKey.Name.CANCEL", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_CAPITAL {
        get {
            return ResourceManager.GetString("VirtualKey.Name.CAPITAL", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_CLEAR {
        get {
            return ResourceManager.GetString("VirtualKey.Name.CLEAR", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_CONTROL {
        get {
            return ResourceManager.GetString("VirtualKey.Name.CONTROL", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_CONVERT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.CONVERT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_CRSEL {
        get {
            return ResourceManager.GetString("VirtualKey.Name.CRSEL", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_DECIMAL {
        get {
            return ResourceManager.GetString("VirtualKey.Name.DECIMAL", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_DELETE {
        get {
            return ResourceManager.GetString("VirtualKey.Name.DELETE", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_DIVIDE {
        get {
            return ResourceManager.GetString("VirtualKey.Name.DIVIDE", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_DOWN {
        get {
            return ResourceManager.GetString("VirtualKey.Name.DOWN", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_END {
        get {
            return ResourceManager.GetString("VirtualKey.Name.END", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_EREOF {
        get {
            return ResourceManager.GetString("VirtualKey.Name.EREOF", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_ESCAPE {
        get {
            return ResourceManager.GetString("VirtualKey.Name.ESCAPE", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_EXECUTE {
        get {
            return ResourceManager.GetString("VirtualKey.Name.EXECUTE", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_EXSEL {
        get {
            return ResourceManager.GetString("VirtualKey.Name.EXSEL", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F1 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F1", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F10 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F10", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F11 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F11", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F12 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F12", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F13 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F13", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F14 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F14", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F15 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F15", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F16 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F16", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F17 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F17", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F18 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F18", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F19 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F19", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F2 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F2", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F20 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F20", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F21 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F21", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F22 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F22", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F23 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F23", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F24 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F24", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F3 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F3", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F4 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F4", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F5 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F5", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F6 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F6", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F7 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F7", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F8 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F8", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_F9 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.F9", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_FINAL {
        get {
            return ResourceManager.GetString("VirtualKey.Name.FINAL", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_HANGUL {
        get {
            return ResourceManager.GetString("VirtualKey.Name.HANGUL", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_HANJA {
        get {
            return ResourceManager.GetString("VirtualKey.Name.HANJA", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_HELP {
        get {
            return ResourceManager.GetString("VirtualKey.Name.HELP", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_HOME {
        get {
            return ResourceManager.GetString("VirtualKey.Name.HOME", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_INSERT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.INSERT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_JUNJA {
        get {
            return ResourceManager.GetString("VirtualKey.Name.JUNJA", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_KANJI {
        get {
            return ResourceManager.GetString("VirtualKey.Name.KANJI", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_LAUNCH_APP1 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.LAUNCH_APP1", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_LAUNCH_APP2 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.LAUNCH_APP2", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_LAUNCH_MAIL {
        get {
            return ResourceManager.GetString("VirtualKey.Name.LAUNCH_MAIL", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_LAUNCH_MEDIA_SELECT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.LAUNCH_MEDIA_SELECT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_LBUTTON {
        get {
            return ResourceManager.GetString("VirtualKey.Name.LBUTTON", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_LCONTROL {
        get {
            return ResourceManager.GetString("VirtualKey.Name.LCONTROL", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_LEFT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.LEFT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_LMENU {
        get {
            return ResourceManager.GetString("VirtualKey.Name.LMENU", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_LSHIFT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.LSHIFT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_LWIN {
        get {
            return ResourceManager.GetString("VirtualKey.Name.LWIN", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_MBUTTON {
        get {
            return ResourceManager.GetString("VirtualKey.Name.MBUTTON", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_MEDIA_NEXT_TRACK {
        get {
            return ResourceManager.GetString("VirtualKey.Name.MEDIA_NEXT_TRACK", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_MEDIA_PLAY_PAUSE {
        get {
            return ResourceManager.GetString("VirtualKey.Name.MEDIA_PLAY_PAUSE", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_MEDIA_PREV_TRACK {
        get {
            return ResourceManager.GetString("VirtualKey.Name.MEDIA_PREV_TRACK", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_MEDIA_STOP {
        get {
            return ResourceManager.GetString("VirtualKey.Name.MEDIA_STOP", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_MENU {
        get {
            return ResourceManager.GetString("VirtualKey.Name.MENU", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_MODECHANGE {
        get {
            return ResourceManager.GetString("VirtualKey.Name.MODECHANGE", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_MULTIPLY {
        get {
            return ResourceManager.GetString("VirtualKey.Name.MULTIPLY", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NEXT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NEXT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NONAME {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NONAME", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NONCONVERT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NONCONVERT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NUMLOCK {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NUMLOCK", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NUMPAD0 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NUMPAD0", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NUMPAD1 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NUMPAD1", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NUMPAD2 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NUMPAD2", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NUMPAD3 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NUMPAD3", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NUMPAD4 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NUMPAD4", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NUMPAD5 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NUMPAD5", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NUMPAD6 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NUMPAD6", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NUMPAD7 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NUMPAD7", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NUMPAD8 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NUMPAD8", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_NUMPAD9 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.NUMPAD9", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_1 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_1", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_102 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_102", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_2 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_2", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_3 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_3", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_4 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_4", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_5 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_5", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_6 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_6", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_7 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_7", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_8 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_8", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_CLEAR {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_CLEAR", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_COMMA {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_COMMA", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_MINUS {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_MINUS", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_PERIOD {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_PERIOD", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_OEM_PLUS {
        get {
            return ResourceManager.GetString("VirtualKey.Name.OEM_PLUS", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_PA1 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.PA1", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_PACKET {
        get {
            return ResourceManager.GetString("VirtualKey.Name.PACKET", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_PAUSE {
        get {
            return ResourceManager.GetString("VirtualKey.Name.PAUSE", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_PLAY {
        get {
            return ResourceManager.GetString("VirtualKey.Name.PLAY", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_PRINT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.PRINT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_PRIOR {
        get {
            return ResourceManager.GetString("VirtualKey.Name.PRIOR", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_PROCESSKEY {
        get {
            return ResourceManager.GetString("VirtualKey.Name.PROCESSKEY", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_RBUTTON {
        get {
            return ResourceManager.GetString("VirtualKey.Name.RBUTTON", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_RCONTROL {
        get {
            return ResourceManager.GetString("VirtualKey.Name.RCONTROL", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_RETURN {
        get {
            return ResourceManager.GetString("VirtualKey.Name.RETURN", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_RIGHT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.RIGHT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_RMENU {
        get {
            return ResourceManager.GetString("VirtualKey.Name.RMENU", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_RSHIFT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.RSHIFT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_RWIN {
        get {
            return ResourceManager.GetString("VirtualKey.Name.RWIN", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_SCROLL {
        get {
            return ResourceManager.GetString("VirtualKey.Name.SCROLL", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_SELECT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.SELECT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_SHIFT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.SHIFT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_SLEEP {
        get {
            return ResourceManager.GetString("VirtualKey.Name.SLEEP", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_SNAPSHOT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.SNAPSHOT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_SPACE {
        get {
            return ResourceManager.GetString("VirtualKey.Name.SPACE", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_SUBTRACT {
        get {
            return ResourceManager.GetString("VirtualKey.Name.SUBTRACT", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_TAB {
        get {
            return ResourceManager.GetString("VirtualKey.Name.TAB", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_UP {
        get {
            return ResourceManager.GetString("VirtualKey.Name.UP", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_0 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_0", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_1 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_1", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_2 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_2", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_3 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_3", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_4 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_4", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_5 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_5", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_6 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_6", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_7 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_7", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_8 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_8", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_9 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_9", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_A {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_A", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_B {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_B", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_C {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_C", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_D {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_D", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_E {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_E", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_F {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_F", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_G {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_G", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_H {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_H", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_I {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_I", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_J {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_J", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_K {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_K", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_L {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_L", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_M {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_M", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_N {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_N", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_O {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_O", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_P {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_P", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_Q {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_Q", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_R {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_R", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_S {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_S", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_T {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_T", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_U {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_U", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_V {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_V", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_W {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_W", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_X {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_X", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_Y {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_Y", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VK_Z {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VK_Z", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VOLUME_DOWN {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VOLUME_DOWN", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VOLUME_MUTE {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VOLUME_MUTE", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_VOLUME_UP {
        get {
            return ResourceManager.GetString("VirtualKey.Name.VOLUME_UP", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_XBUTTON1 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.XBUTTON1", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_XBUTTON2 {
        get {
            return ResourceManager.GetString("VirtualKey.Name.XBUTTON2", resourceCulture);
        }
    }

    internal static string VirtualKey_Name_ZOOM {
        get {
            return ResourceManager.GetString("VirtualKey.Name.ZOOM", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_ACCEPT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.ACCEPT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_ADD {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.ADD", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_APPS {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.APPS", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_ATTN {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.ATTN", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_BACK {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.BACK", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_BROWSER_BACK {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.BROWSER_BACK", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_BROWSER_FAVORITES {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.BROWSER_FAVORITES", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_BROWSER_FORWARD {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.BROWSER_FORWARD", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_BROWSER_HOME {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.BROWSER_HOME", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_BROWSER_REFRESH {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.BROWSER_REFRESH", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_BROWSER_SEARCH {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.BROWSER_SEARCH", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_BROWSER_STOP {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.BROWSER_STOP", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_CANCEL {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.CANCEL", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_CAPITAL {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.CAPITAL", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_CLEAR {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.CLEAR", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_CONTROL {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.CONTROL", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_CONVERT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.CONVERT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_CRSEL {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.CRSEL", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_DECIMAL {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.DECIMAL", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_DELETE {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.DELETE", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_DIVIDE {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.DIVIDE", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_DOWN {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.DOWN", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_END {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.END", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_EREOF {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.EREOF", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_ESCAPE {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.ESCAPE", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_EXECUTE {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.EXECUTE", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_EXSEL {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.EXSEL", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F1 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F1", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F10 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F10", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F11 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F11", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F12 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F12", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F13 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F13", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F14 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F14", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F15 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F15", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F16 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F16", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F17 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F17", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F18 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F18", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F19 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F19", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F2 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F2", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F20 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F20", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F21 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F21", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F22 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F22", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F23 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F23", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F24 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F24", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F3 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F3", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F4 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F4", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F5 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F5", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F6 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F6", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F7 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F7", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F8 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F8", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_F9 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.F9", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_FINAL {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.FINAL", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_HANGUL {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.HANGUL", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_HANJA {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.HANJA", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_HELP {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.HELP", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_HOME {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.HOME", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_INSERT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.INSERT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_JUNJA {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.JUNJA", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_KANJI {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.KANJI", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_LAUNCH_APP1 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.LAUNCH_APP1", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_LAUNCH_APP2 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.LAUNCH_APP2", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_LAUNCH_MAIL {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.LAUNCH_MAIL", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_LAUNCH_MEDIA_SELECT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.LAUNCH_MEDIA_SELECT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_LBUTTON {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.LBUTTON", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_LCONTROL {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.LCONTROL", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_LEFT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.LEFT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_LMENU {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.LMENU", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_LSHIFT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.LSHIFT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_LWIN {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.LWIN", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_MBUTTON {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.MBUTTON", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_MEDIA_NEXT_TRACK {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.MEDIA_NEXT_TRACK", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_MEDIA_PLAY_PAUSE {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.MEDIA_PLAY_PAUSE", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_MEDIA_PREV_TRACK {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.MEDIA_PREV_TRACK", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_MEDIA_STOP {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.MEDIA_STOP", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_MENU {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.MENU", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_MODECHANGE {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.MODECHANGE", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_MULTIPLY {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.MULTIPLY", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NEXT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NEXT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NONAME {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NONAME", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NONCONVERT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NONCONVERT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NUMLOCK {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NUMLOCK", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NUMPAD0 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NUMPAD0", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NUMPAD1 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NUMPAD1", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NUMPAD2 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NUMPAD2", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NUMPAD3 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NUMPAD3", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NUMPAD4 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NUMPAD4", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NUMPAD5 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NUMPAD5", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NUMPAD6 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NUMPAD6", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NUMPAD7 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NUMPAD7", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NUMPAD8 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NUMPAD8", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_NUMPAD9 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.NUMPAD9", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_1 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_1", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_102 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_102", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_2 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_2", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_3 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_3", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_4 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_4", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_5 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_5", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_6 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_6", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_7 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_7", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_8 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_8", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_CLEAR {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_CLEAR", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_COMMA {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_COMMA", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_MINUS {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_MINUS", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_PERIOD {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_PERIOD", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_OEM_PLUS {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.OEM_PLUS", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_PA1 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.PA1", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_PACKET {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.PACKET", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_PAUSE {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.PAUSE", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_PLAY {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.PLAY", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_PRINT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.PRINT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_PRIOR {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.PRIOR", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_PROCESSKEY {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.PROCESSKEY", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_RBUTTON {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.RBUTTON", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_RCONTROL {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.RCONTROL", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_RETURN {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.RETURN", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_RIGHT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.RIGHT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_RMENU {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.RMENU", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_RSHIFT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.RSHIFT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_RWIN {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.RWIN", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_SCROLL {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.SCROLL", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_SELECT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.SELECT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_SHIFT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.SHIFT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_SLEEP {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.SLEEP", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_SNAPSHOT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.SNAPSHOT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_SPACE {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.SPACE", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_SUBTRACT {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.SUBTRACT", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_TAB {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.TAB", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_UP {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.UP", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_0 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_0", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_1 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_1", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_2 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_2", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_3 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_3", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_4 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_4", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_5 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_5", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_6 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_6", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_7 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_7", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_8 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_8", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_9 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_9", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_A {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_A", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_B {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_B", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_C {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_C", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_D {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_D", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_E {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_E", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_F {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_F", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_G {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_G", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_H {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_H", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_I {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_I", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_J {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_J", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_K {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_K", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_L {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_L", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_M {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_M", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_N {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_N", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_O {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_O", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_P {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_P", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_Q {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_Q", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_R {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_R", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_S {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_S", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_T {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_T", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_U {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_U", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_V {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_V", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_W {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_W", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_X {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_X", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_Y {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_Y", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VK_Z {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VK_Z", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VOLUME_DOWN {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VOLUME_DOWN", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VOLUME_MUTE {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VOLUME_MUTE", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_VOLUME_UP {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.VOLUME_UP", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_XBUTTON1 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.XBUTTON1", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_XBUTTON2 {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.XBUTTON2", resourceCulture);
        }
    }

    internal static string VirtualKey_Tooltip_ZOOM {
        get {
            return ResourceManager.GetString("VirtualKey.Tooltip.ZOOM", resourceCulture);
        }
    }
}
