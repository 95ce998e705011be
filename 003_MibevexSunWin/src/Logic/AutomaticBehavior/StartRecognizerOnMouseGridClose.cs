/*
 * Couples the mouse grid with live recognition in both directions. Any property change on live
 * recognition closes an open grid once recognition has stopped and no model change is under way.
 * When the grid closes, the speech commands go back to dictation and, if the recognizer is
 * dictating, it is switched back to the user's chosen recognizer.
 */
using System.ComponentModel;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Mibevex.SunWin.View;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.AutomaticBehavior;

/// <summary>
/// After the mouse grid is closed, the live recognition goes back to dictation and the user's chosen recognizer.
/// Closes the mouse grid when the live recognition stops.
/// </summary>
public class StartRecognizerOnMouseGridClose
{
    private readonly MouseGridController mouseGridController;
    private readonly LiveRecognition liveRecognition;
    private readonly ILogger<StartRecognizerOnMouseGridClose> logger;

    public StartRecognizerOnMouseGridClose(MouseGridController mouseGridController, LiveRecognition liveRecognition, ILogger<StartRecognizerOnMouseGridClose> logger)
    {
        this.mouseGridController = mouseGridController;
        this.liveRecognition = liveRecognition;
        this.logger = logger;
        this.mouseGridController.OnMouseGridClosed += MouseGridController_OnMouseGridClosed;
        this.liveRecognition.PropertyChanged += LiveRecognition_PropertyChanged;
    }

    private void LiveRecognition_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Checked on every property change, not a specific name; IsChangingModel keeps the grid
        // open while the model is being swapped.
        if (liveRecognition.IsChangingModel == false && liveRecognition.IsRunning == false && mouseGridController.IsOpen)
        {
            logger.LogInformation("Closes mouse grid due to live recognition was stopped");
            mouseGridController.Close(restoreFocusToPreviouslyFocusedWindow: true);
        }
    }

    private void MouseGridController_OnMouseGridClosed(object? sender, EventArgs e)
    {
        // The command set is reset on every close, while the recognizer is switched only when the
        // state is Dictating.
        liveRecognition.ActiveSpeechCommands = LiveRecognitionSpeechCommands.Dictation;
        if (liveRecognition.State == RecognizerState.Dictating)
        {
            logger.LogInformation("Mouse grid closed, changes back to the normal user choosen recognizer");
            // The switch runs on the thread pool and is not awaited, so the close handler returns
            // at once and an exception from ChangeRecognizer never reaches this handler.
            Task.Run(async () =>
            {
                await liveRecognition.ChangeRecognizer(null);
            });
        }
    }
}
