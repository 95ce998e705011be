/*
 * Lets the user pick an audio file, whose path fills AudioFileTextBox, and keeps the recognition
 * history text box scrolled to its newest text.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Interaktionslogik für RecognizeFromAudioFile.xaml
    /// </summary>
    public partial class RecognizeFromAudioFile : UserControl
    {
        public RecognizeFromAudioFile()
        {
            InitializeComponent();
            recognitionHistoryTextBox.TextChanged += RecognitionHistoryTextBox_TextChanged;
        }

        private void RecognitionHistoryTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Moving the caret to the end before scrolling keeps appended text in view, so every
            // change shows the latest lines.
            recognitionHistoryTextBox.CaretIndex = recognitionHistoryTextBox.Text.Length;
            recognitionHistoryTextBox.ScrollToEnd();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Filter entries are "label|pattern" pairs; the combined first entry is the one shown
            // by default, since FilterIndex starts at 1.
            var openFileDialog = new OpenFileDialog
            {
                Filter = "All audio files (*.ac3, *.flac, *.mp3, *.m4a, *.wav, *.wma)|*.ac3;*.flac;*.mp3;*.m4a;*.wav;*.wma" +
                         "|Dolby Digital Audio Codec 3 (*.ac3)|*.ac3" +
                         "|Free Lossless Audio Codec (*.flac)|*.flac" +
                         "|MPEG-1/2 Audio Layer III (*.mp3)|*.mp3" +
                         "|MPEG-4 Audio (*.m4a)|*.m4a" +
                         "|Waveform Audio File Format (*.wav)|*.wav" +
                         "|Windows Media Audio (*.wma)|*.wma"
            };

            // ShowDialog returns false or null when the dialog is cancelled, so the text box keeps
            // its previous path.
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }
            AudioFileTextBox.Text = openFileDialog.FileName;
        }
    }
}
