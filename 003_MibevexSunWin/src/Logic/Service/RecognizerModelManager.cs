/*
 * Keeps the set of speech recognizer models the app can offer, merging locally installed models
 * with models reported by the online client, and creates recognizer instances for them.
 * UpdateAvailableModels rebuilds that set, tries to load the dedicated mouse-grid and wake-up-word
 * Kaldi factories, and re-picks the selected live model. It runs again whenever login or server
 * connection state changes and after a local model is deleted. CreateRecognitionService loads
 * Kaldi decoder factories on demand into a shared cache and first drops cached factories that are
 * neither requested, selected, nor running a decoder. Dispose releases the cached factories and
 * the mouse-grid factory.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Mibevex.Kaldi;
using Microsoft.Extensions.Logging;
using Mibevex.Sun.Shared.Logic;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.LocalService;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Model;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Mibevex.Sun.Shared.Model;

namespace Mibevex.SunWin.Logic.Service
{
  /// <summary>
  /// Lists all recognizer models that are currently available for use
  /// meaning the user has access to them through an installed
  /// client, or online access, through the mouse-grid model
  /// or any other special modes.
  ///
  /// Updates the `RecognizerModels` list properties and notifies
  /// subscribers of the UI to notice the change.
  ///
  /// Adds and removes recognizer models from the list in case of online/offline issues.
  ///
  /// Will automatically load the specified KaldiRecognizer models
  /// into memory based on the user's settings.
  /// </summary>
  public class RecognizerModelManager : BaseNotifyPropertyChanged, IDisposable
  {
    private readonly LocalClient localClient;
    private readonly OnlineClient onlineClient;
    private readonly StoredUserSettings storedUserSettings;
    private readonly ApplicationInformation applicationInformation;
    /// <summary>
    /// Used in CreateRecognitionService to resolve the online recognizer's dependencies on each
    /// call rather than holding them here.
    /// </summary>
    private readonly IServiceProvider serviceProvider;
    private readonly LocalRecognizerSettings localRecognizerSettings;
    private readonly ILogger<RecognizerModelManager> logger;    

    /// <summary>
    /// Cache of decoder factories for selectable local models, kept to one per model Id by the
    /// ContainsLocalFactoryForRecognizerModel check before each load; the mouse-grid and
    /// wake-up-word factories are held in their own fields and are never touched by
    /// UnloadUnusedFactories.
    /// </summary>
    private List<KaldiFasterDecoderFactory> localRecognizerFactories = new List<KaldiFasterDecoderFactory>();
    private KaldiFasterDecoderFactory? _mouseGridDecoderFactory;
    /// <summary>
    /// Setting either the factory or the model also raises a change for IsMouseGridAvailable,
    /// because that property is computed from both and has no backing field of its own.
    /// </summary>
    private KaldiFasterDecoderFactory? mouseGridDecoderFactory
    {
      set
      {
        SetField(ref _mouseGridDecoderFactory, value);
        OnPropertyChanged(nameof(IsMouseGridAvailable));
      }
      get => _mouseGridDecoderFactory;
    }
    private AvailableRecognizerModel? _mouseGridModel;
    private AvailableRecognizerModel? mouseGridModel
    {
      set
      {
        SetField(ref _mouseGridModel, value);
        OnPropertyChanged(nameof(IsMouseGridAvailable));
      }
      get => _mouseGridModel;
    }

    private KaldiFasterDecoderFactory? _wakeUpWordDecoderFactory;
    /// <summary>
    /// Same pairing as the mouse-grid fields: each setter raises IsWakeUpWordAvailable, which
    /// depends on both values.
    /// </summary>
    private KaldiFasterDecoderFactory? wakeUpWordDecoderFactory
    {
      set
      {
        SetField(ref _wakeUpWordDecoderFactory, value);
        OnPropertyChanged(nameof(IsWakeUpWordAvailable));
      }
      get => _wakeUpWordDecoderFactory;
    }

    private AvailableRecognizerModel? _wakeUpWordModel;
    private AvailableRecognizerModel? wakeUpWordModel
    {
      set
      {
        SetField(ref _wakeUpWordModel, value);
        OnPropertyChanged(nameof(IsWakeUpWordAvailable));
      }
      get => _wakeUpWordModel;
    }
    /// <summary>
    /// True only once both the model and its factory were loaded by UpdateAvailableModels;
    /// CreateMouseGridRecognitionService throws while this is false.
    /// </summary>
    public bool IsMouseGridAvailable
    {
      get
      {
        return mouseGridDecoderFactory != null && mouseGridModel != null;
      }
    }

    public bool IsWakeUpWordAvailable
    {
      get
      {
        return wakeUpWordDecoderFactory != null && wakeUpWordModel != null;
      }
    }

    /// <summary>
    /// Guards against overlapping refreshes: it is set under updateLock and cleared in the finally
    /// of UpdateAvailableModels, so a call that starts while a refresh is running returns at once
    /// instead of queuing.
    /// </summary>
    private bool _IsUpdatingRecognizerModels = false;
    public bool IsUpdatingRecognizerModels
    {
      private set
      {
        SetField(ref _IsUpdatingRecognizerModels, value);
      }
      get
      {
        return _IsUpdatingRecognizerModels;
      }
    }
    /// <summary>
    /// Held only while testing and setting IsUpdatingRecognizerModels, not for the whole refresh.
    /// </summary>
    private SemaphoreSlim updateLock = new SemaphoreSlim(1);

    /// <summary>
    /// Serializes LoadFactoriesFor so two concurrent calls cannot both pass the cache check and
    /// load the same model.
    /// </summary>
    private SemaphoreSlim loadLocalFactoriesLock = new SemaphoreSlim(1);

    private IEnumerable<AvailableRecognizerModel> _RecognizerModels = new List<AvailableRecognizerModel>();
    public IEnumerable<AvailableRecognizerModel> RecognizerModels
    {
      private set
      {
        SetField(ref _RecognizerModels, value);
      }
      get
      {
        return _RecognizerModels;
      }
    }
    /// <summary>
    /// The public setter lets callers change the live model; UpdateAvailableModels prefers this
    /// model's Id over the stored setting when it re-picks.
    /// </summary>
    private AvailableRecognizerModel? _SelectedLiveRecognizerModel;
    public AvailableRecognizerModel? SelectedLiveRecognizerModel
    {
      set
      {
        SetField(ref _SelectedLiveRecognizerModel, value);
      }
      get
      {
        return _SelectedLiveRecognizerModel;
      }
    }

    private Version osVersion = Environment.OSVersion.Version;
    /// <summary>
    /// Starts true and is set false, never back, the first time a mouse-grid or wake-up-word load
    /// throws, so every later refresh skips both special loads for the life of this instance.
    /// </summary>
    private bool CanLoadKaldi = true;

    /// <summary>
    /// Returns false only for OS version major 6 with minor 1; for example 6.1 gives false while
    /// 6.2 or 10.0 give true. It gates only the mouse-grid and wake-up-word loads.
    /// </summary>
    private bool IsOsVersionSupported()
    {
      return !(osVersion.Major == 6 && osVersion.Minor == 1);
    }
    
    public RecognizerModelManager(
      LocalClient localClient,
      OnlineClient onlineClient,
      StoredUserSettings storedUserSettings,
      ApplicationInformation applicationInformation,
      IServiceProvider serviceProvider,
      LocalRecognizerSettings localRecognizerSettings,
      ILogger<RecognizerModelManager> logger
    )
    {
      this.localClient = localClient;
      this.onlineClient = onlineClient;
      this.storedUserSettings = storedUserSettings;
      this.applicationInformation = applicationInformation;
      this.serviceProvider = serviceProvider;
      this.localRecognizerSettings = localRecognizerSettings;
      this.logger = logger;

      // Because of this subscription a refresh can start on a thread-pool thread at any time after
      // construction.
      onlineClient.PropertyChanged += OnlineClient_PropertyChanged;
    }

    private void OnlineClient_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
      // Only login and connection changes trigger a refresh, since they decide which online models
      // the online client reports.
      if (e.PropertyName == nameof(OnlineClient.IsLoggedIn) || e.PropertyName == nameof(OnlineClient.IsConnectedToServer))
      {
        // Fire-and-forget; if a refresh is already running, this call returns without doing
        // anything.
        Task.Run(UpdateAvailableModels);
      }
    }

    /// <summary>
    /// Each call builds a new LocalRecognizer over the one shared wake-up-word factory; it throws
    /// when the load in UpdateAvailableModels failed or has not happened yet.
    /// </summary>
    public IRecognizer CreateWakeUpWordRecognitionService()
    {
      if (wakeUpWordDecoderFactory == null || wakeUpWordModel == null)
      {
        throw new Exception("Wake up word model is not available");
      }
      logger.LogInformation($"Creates new local recognizer for recognizer model: {wakeUpWordModel.Id} - {wakeUpWordModel.Name} - {wakeUpWordModel.Tag} - {wakeUpWordModel.Description}");
      return new LocalRecognizer(wakeUpWordDecoderFactory, wakeUpWordModel, localRecognizerSettings.PostProcess);
    }

    public IRecognizer CreateMouseGridRecognitionService()
    {
      if (mouseGridDecoderFactory == null || mouseGridModel == null)
      {
        throw new Exception("Mouse grid model is not available");
      }
      logger.LogInformation($"Creates new local recognizer for recognizer model: {mouseGridModel.Id} - {mouseGridModel.Name} - {mouseGridModel.Tag} - {mouseGridModel.Description}");
      return new LocalRecognizer(mouseGridDecoderFactory, mouseGridModel, localRecognizerSettings.PostProcess);
    }

    /// <summary>
    /// Local models get a LocalRecognizer over a cached Kaldi factory, loaded first if needed;
    /// online models get an OnlineRecognizer; any other model throws. sessionId and isWordReport
    /// are passed only to the online recognizer.
    /// </summary>
    public async Task<IRecognizer> CreateRecognitionService(AvailableRecognizerModel recognizerModel, Guid? sessionId=null, bool isWordReport = false)
    {
      // always keep at least the selected live-recognition model in memory
      // -> in case of a model change of the user, performance is not affected
      // the selected model is usually one of the most used models
      var additionalLocalModels = new List<AvailableRecognizerModel>()
      {
        recognizerModel,
        SelectedLiveRecognizerModel
      };

      // Unloading runs before loading so unreferenced factories free their memory before a new
      // model is read in. The list may hold a null SelectedLiveRecognizerModel, which both helpers
      // skip. For example, with cache {A, B}, a request for C and A selected, B is disposed unless
      // a decoder is still running on it, then C is loaded, leaving {A, C}.
      UnloadUnusedFactories(additionalLocalModels);

      if (recognizerModel.IsLocal)
      {
        // LoadFactoriesFor also loads the selected live model if it is missing, so switching back
        // to it later needs no load.
        if (!ContainsLocalFactoryForRecognizerModel(recognizerModel.Id))
        {
          await LoadFactoriesFor(additionalLocalModels);
        }
        var factory = localRecognizerFactories.Where(f => f.ModelId == recognizerModel.Id).FirstOrDefault();

        if (factory == null)
        {
          throw new Exception(
            $"Factory for the recognizer model have not been loaded: "+
            $"{recognizerModel.Id} - {recognizerModel.Name} - {recognizerModel.Tag} - {recognizerModel.Description}"
          );
        }
        logger.LogInformation($"Creates new local recognizer for recognizer model: {recognizerModel.Id} - {recognizerModel.Name} - {recognizerModel.Tag} - {recognizerModel.Description}");
        return new LocalRecognizer(factory, recognizerModel, localRecognizerSettings.PostProcess);
      }
      else if (recognizerModel.IsOnline)
      {
        // When OnlineRecognizer.RecognizerTypeId is set it chooses which speech command set is
        // passed below; otherwise the model Id is used as the key.
        if (recognizerModel.OnlineRecognizer == null)
        {
          throw new Exception(
            $"Online recognizer is not set corectly: "+
            $"{recognizerModel.Id} - {recognizerModel.Name} - {recognizerModel.Tag} - {recognizerModel.Description}"
          );
        }
        logger.LogInformation($"Creates new online recognizer for recognizer model: {recognizerModel.Id} - {recognizerModel.Name} - {recognizerModel.Tag} - {recognizerModel.Description}");
        // Dependencies are resolved from the container on each call, so each online recognizer
        // gets whatever instances are registered for these types at that moment.
        var service = new OnlineRecognizer(
          recognizerModel,
          serviceProvider.GetRequiredService<ApplicationInformation>(), 
          serviceProvider.GetRequiredService<ISpeechRecognizerSocketFactory>(), 
          serviceProvider.GetRequiredService<UrlFactory>(),
          serviceProvider.GetRequiredService<OnlineClient>(),
          serviceProvider.GetRequiredService<ILogger<OnlineRecognizer>>(),
          serviceProvider.GetRequiredService<ActiveSpeechCommands>().GetSpeechCommands(recognizerModel.OnlineRecognizer.RecognizerTypeId ?? recognizerModel.Id),
          sessionId,
          isWordReport
        );
        return service;
      }
      else
      {
        throw new Exception(
          $"Unsupported recognizer model: "+
          $"{recognizerModel.Id} - {recognizerModel.Name} - {recognizerModel.Tag} - {recognizerModel.Description}"
        );
      }
    }

    /// <summary>
    /// Rebuilds the model list from scratch in a fixed order: local models, then the optional
    /// mouse-grid and wake-up-word loads, then online models. It then re-picks the selected live
    /// model and publishes the list sorted by Name.
    /// </summary>
    public async Task UpdateAvailableModels()
    {
      try
      {
        // Only the check-and-set of the flag is inside the lock, and the refresh itself runs
        // outside it, so slow client calls do not hold updateLock.
        await updateLock.WaitAsync();
        if (IsUpdatingRecognizerModels)
        {
          // Returning here still passes through the finally, so the semaphore is released.
          return;
        }
        IsUpdatingRecognizerModels = true;
      }
      finally
      {
        updateLock.Release();
      }
      try
      {
        logger.LogInformation($"Updates all available recognizers");
        var availableRecognizerModels = new List<AvailableRecognizerModel>();

        foreach (var localRecognizerModelAvailability in (await localClient.UpdateAvailableRecognizers()))
        {
          // Passing DeleteLocalModelFiles gives each local model a way to trigger deletion of its
          // own files through this manager.
          availableRecognizerModels.Add(new AvailableRecognizerModel(localRecognizerModelAvailability, DeleteLocalModelFiles));
        }

        // This block loads at most once: the factory null check skips it after a success and
        // CanLoadKaldi skips it after any failure, while the stored setting can turn it off
        // entirely. The mouse-grid model is not added to availableRecognizerModels here.
        if (CanLoadKaldi && !storedUserSettings.PermanentlyDisableLocalKaldi && mouseGridDecoderFactory == null && IsOsVersionSupported())
        {
          var availability = localClient.CheckAvailableRecognizer(localRecognizerSettings.MouseGridModel);
          if (availability != null && availability.IsAvailable)
          {
            try
            {
              // The model is assigned before the factory is created; if the config read or Create
              // throws, both are reset to null, so IsMouseGridAvailable never reports a
              // half-loaded state. A missing decoder.json throws here and so also disables Kaldi.
              var decoderConfig = LoadOverWriteDecoderConfig();
              mouseGridModel = new AvailableRecognizerModel(availability);
              mouseGridDecoderFactory = KaldiFasterDecoderFactory.Create(
                availability.Folder,
                Constants.DefaultSampleRate,
                decoderConfig
              );
            }
            catch (Exception ex)
            {
              mouseGridModel = null;
              mouseGridDecoderFactory = null;
              logger.LogInformation(ex, "Failed to load mouse grid model, the PC may not be supported");
              // Also stops the wake-up-word load below in this call and both loads on every later
              // refresh.
              CanLoadKaldi = false;
            }

          }
        }

        // Same pattern as the mouse-grid block. CanLoadKaldi is checked again, so this is skipped
        // when the mouse-grid load has just failed.
        if (CanLoadKaldi && !storedUserSettings.PermanentlyDisableLocalKaldi && wakeUpWordDecoderFactory == null && IsOsVersionSupported())
        {
          var availability = localClient.CheckAvailableRecognizer(localRecognizerSettings.WakeupModel);
          if (availability != null && availability.IsAvailable)
          {
            try
            {
              var decoderConfig = LoadOverWriteDecoderConfig();
              this.wakeUpWordModel = new AvailableRecognizerModel(availability);
              this.wakeUpWordDecoderFactory = KaldiFasterDecoderFactory.Create(
                availability.Folder,
                Constants.DefaultSampleRate,
                decoderConfig
              );
            }
            catch (Exception ex)
            {
              wakeUpWordModel = null;
              wakeUpWordDecoderFactory = null;
              logger.LogInformation(ex, "Failed to load wake up word model, the PC may not be supported");
              CanLoadKaldi = false;
            }

          }
        }

        foreach (var onlineRecognizerModel in await onlineClient.UpdateAvailableRecognizers())
        {
          availableRecognizerModels.Add(new AvailableRecognizerModel(onlineRecognizerModel));
        }

        logger.LogInformation($"Updates the selected live-recognition model");
        // The current selection's Id wins over the stored setting, so a choice made during this
        // session survives refreshes; the stored Id and name apply only while nothing is selected.
        var recognizerModel = GetMatchingInstanceOfRecognizerModel(
          availableRecognizerModels,
          SelectedLiveRecognizerModel?.Id ?? storedUserSettings.RecognizerModelId,
          SelectedLiveRecognizerModel?.Name ?? storedUserSettings.RecognizerModelName
        );
      
        // The pick is made on the unsorted list, so a fallback selects the first local model when
        // any exist, not the first by name.
        SelectedLiveRecognizerModel = recognizerModel;

        // OrderBy is deferred, so the published sequence sorts the list built above each time it
        // is enumerated.
        RecognizerModels = availableRecognizerModels.OrderBy(x => x.Name);
      }
      finally {
        // Cleared even when a client call throws, so the next trigger can refresh again; the
        // exception still propagates to the caller.
        IsUpdatingRecognizerModels = false;
      }

    }

    /// <summary>
    /// Reads decoder.json next to the executable on every call and returns its top-level entries as
    /// a dictionary that is passed unchanged to KaldiFasterDecoderFactory.Create. A missing or
    /// malformed file throws to the caller.
    /// </summary>
    private Dictionary<object,object> LoadOverWriteDecoderConfig()
    {
      var decoderJsonFile = System.IO.Path.Combine(
        applicationInformation.ExeDirectory,
        "decoder.json"
      );
      logger.LogInformation("Overwrite decoder config file: " + decoderJsonFile);
      var jsonString = System.IO.File.ReadAllText(decoderJsonFile, System.Text.Encoding.UTF8);
      var decoderConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<object,object>>(
        jsonString
      );
      logger.LogInformation("Overwrite configs: {@decoderConfig}", decoderConfig);
      return decoderConfig;
    }

    /// <summary>
    /// Loads a factory for each local model in the list that is not cached yet, skipping null and
    /// online entries. A model listed twice is loaded once, because the cache check sees the first
    /// load. An ArgumentException for a missing LocalRecognizer or Folder stops the loop, and
    /// factories loaded earlier in the same call stay cached.
    /// </summary>
    public async Task LoadFactoriesFor(List<AvailableRecognizerModel> recognizerModels)
    {
      // load kaldi models into memory efficiently (only load them of the
      // current model differs on the last loaded set).
      await loadLocalFactoriesLock.WaitAsync();
      try
      {
        foreach (var model in recognizerModels)
        {
          if (model != null && model.IsLocal)
          {
            if (!ContainsLocalFactoryForRecognizerModel(model.Id))
            {
              if (model.LocalRecognizer == null)
              {
                throw new ArgumentException(
                  $"The local recognizer model is not available. It is set to null. " +
                  $"{model.Id} - {model.Name} - {model.Tag} - {model.Description}"
                );
              }
              if (model.LocalRecognizer.Folder == null)
              {
                throw new ArgumentException(
                  $"The local recognizer model is not available. The folder " +
                  $"containing the recognizer model is not set. " +
                  $"{model.Id} - {model.Name} - {model.Tag} - {model.Description}"
                );
              }
              logger.LogInformation(
                $"Starts to load recognizer model into memory: " +
                $"{model.LocalRecognizer.Folder}, " +
                $"{model.Id}, {model.Name}, {model.Tag}, {model.Description}"
              );
              var decoderConfig = LoadOverWriteDecoderConfig();
              logger.LogInformation("Loads the local recognizer model: " + model.LocalRecognizer.Folder);

              var factory = KaldiFasterDecoderFactory.Create(
                model.LocalRecognizer.Folder,
                Constants.DefaultSampleRate,
                decoderConfig
              );
              logger.LogInformation("The local recognizer model was successfully loaded into memory: " + model.LocalRecognizer.Folder);
              localRecognizerFactories.Add(factory);
            }
          }
        }

      }
      finally {
        loadLocalFactoriesLock.Release();
      }
    }

    /// <summary>
    /// Disposes and drops each cached factory whose model is not a local model in the list, unless
    /// a decoder is still running on it. After RemoveAt, i-- makes the loop re-check the index that
    /// now holds the next factory: with [A, B, C] and B removed at i=1, C moves to index 1 and is
    /// checked next.
    /// </summary>
    private void UnloadUnusedFactories(List<AvailableRecognizerModel> recognizerModels)
    {
      for (var i = 0; i < localRecognizerFactories.Count; i++)
      {
        if (!recognizerModels.Any(a => a?.IsLocal == true && a?.Id == localRecognizerFactories[i].ModelId) &&
            !localRecognizerFactories[i].IsAnyDecodersRunning)
        {
          // there are no more references to this model
          logger.LogInformation(
            $"Unloads local factory for model: "+
            $"{localRecognizerFactories[i].ModelId}, {localRecognizerFactories[i].FriendlyName}, "+
            $"{localRecognizerFactories[i].Tag}, {localRecognizerFactories[i].FriendlyDescription}"
          );
          localRecognizerFactories[i].Dispose();
          localRecognizerFactories.RemoveAt(i);
          i--;
        }
      }
    }

    private bool ContainsLocalFactoryForRecognizerModel(Guid id)
    {
      return localRecognizerFactories.Where(f => f.ModelId == id).Any();
    }

    /// <summary>
    /// Picks the model through FindBestMatch and logs how the selection changed; the old name is
    /// used only in the log message.
    /// </summary>
    private AvailableRecognizerModel? GetMatchingInstanceOfRecognizerModel(
      List<AvailableRecognizerModel> availableRecognizerModels,
      Guid? oldRecognizerModelId,
      string? oldRecognizerModelName
    )
    {
      var recognizerModel = FindBestMatch(availableRecognizerModels, oldRecognizerModelId);
      LogRecognizerChange(oldRecognizerModelId, oldRecognizerModelName, recognizerModel);
      return recognizerModel;
    }

    /// <summary>
    /// Logs one message per case: same Id (keep or none selected), no previous Id with a new pick,
    /// previous Id replaced by another model, or previous Id gone with nothing left. Guid.Empty
    /// counts as no previous selection, so an empty old Id with a null new model matches none of
    /// the inner branches and logs nothing.
    /// </summary>
    private void LogRecognizerChange(Guid? oldRecognizerId, string? oldRecognizerName, AvailableRecognizerModel? newRecognizer)
    {
      if (oldRecognizerId != newRecognizer?.Id)
      {
        if (oldRecognizerId == null || oldRecognizerId == Guid.Empty)
        {
          if (newRecognizer != null)
          {
            logger.LogInformation(
              $"The previously selected model was not set. " +
              $"Will select the new model to {newRecognizer.Name} (Id: {newRecognizer.Id})"
            );
          }

        }
        if (oldRecognizerId != null && oldRecognizerId != Guid.Empty && newRecognizer != null)
        {
          logger.LogInformation(
            $"The previously selected model {oldRecognizerName} " +
            $"(Id: {oldRecognizerId}) " +
            $"is not available anymore. " +
            $"Will select the new model {newRecognizer.Id} {newRecognizer.Name}"
          );

        }
        if (oldRecognizerId != null && oldRecognizerId != Guid.Empty && newRecognizer == null)
        {
          logger.LogInformation(
            $"The previously selected model {oldRecognizerName} " +
            $"(Id: {oldRecognizerId}) " +
            $"is not available anymore. " +
            $"There are no new models available, the selected model is no longer set"
          );

        }
      }
      else
      {
        if (newRecognizer != null)
        {
          logger.LogInformation($"Will keep using selected model {newRecognizer.Name} (Id: {newRecognizer.Id}) ");
        }
        else
        {
          logger.LogInformation($"No model is selected");
        }
      }
    }

    /// <summary>
    /// Returns null for an empty list and the model with the old Id if it is present; otherwise it
    /// returns the first model, either because no old Id was given or because that model is gone.
    /// For example, old Id X with list [L1, O1] and X absent gives L1.
    /// </summary>
    private AvailableRecognizerModel? FindBestMatch(IEnumerable<AvailableRecognizerModel> models, Guid? oldModelId)
    {
      if (models.Count() == 0)
      {
        return null;
      }
      if (oldModelId == null || oldModelId == Guid.Empty)
      {
        return models.First();
      }
      var selectedOldModel = models.Where(m => m.Id == oldModelId).FirstOrDefault();
      if (selectedOldModel != null)
      {
        return selectedOldModel;
      }
      return models.First();
    }

    /// <summary>
    /// Serves as the delete callback for local models. It throws for models without a local folder;
    /// otherwise it asks the user to confirm, deletes the folder recursively and then refreshes the
    /// model list.
    /// </summary>
    public void DeleteLocalModelFiles(AvailableRecognizerModel model)
    {
      var local = model.LocalRecognizer;
      if (!model.IsLocal || local == null || string.IsNullOrWhiteSpace(local.Folder))
      {
        throw new ArgumentException(
          $"Model is not a locally installed model, no local files to delete. "+
          $"Model: {model.Name}, Tag: {model.Tag}, "+
          $"Id: {model.Id}"
        );
      }

      logger.LogInformation("Asks user if they are sure they want to delete model: {@model}", model);
      var result = MessageBox.Show(
        String.Format(
          Localize.Value<string>("RecognizerModelManager.DoYouWantToDeleteModel.Message"),
          model.Name
        ),
        Localize.Value<string>("RecognizerModelManager.DoYouWantToDeleteModel.Title"),
        MessageBoxButton.OKCancel,
        MessageBoxImage.Question
      );
      // Cancelling or closing the dialog returns before the refresh, since nothing on disk
      // changed.
      if (result != MessageBoxResult.OK)
      {
        logger.LogInformation("User did not consent to delete the model, nothing is deleted");
        return;
      }
      logger.LogInformation("User is sure they want to delete the model. Deletes folder: " + local.Folder);
      try
      {
        // A missing folder is logged rather than treated as an error, and it still leads to a
        // refresh.
        if (Directory.Exists(local.Folder))
        {
          Directory.Delete(local.Folder, true);
          logger.LogInformation("Successfully deleted folder: " + local.Folder);
        }
        else
        {
          logger.LogInformation("Folder does not exist nothing to delete: " + local.Folder);
        }
      }
      catch (Exception ex)
      {
        // The failure is shown to the user and not rethrown, and the refresh below still runs, so
        // the list reflects whatever is left on disk.
        logger.LogError(ex, "Failed to delete folder: " + local.Folder);
        MessageBox.Show(
          String.Format(
            Localize.Value<string>("RecognizerModelManager.FailedToDeleteModel.Message"),
            model.Name, local.Folder, ex.ToString()
          ),
          Localize.Value<string>("RecognizerModelManager.FailedToDeleteModel.Title"),
          MessageBoxButton.OK,
          MessageBoxImage.Error
        );
      }
      // Runs on the thread pool, so this method returns without waiting for the refresh.
      Task.Run(UpdateAvailableModels);
    }

    // this will ensure any memory of the service is freed in case the factories are unloaded
    // in case the service is actively in use, it may lead to exceptions what is intented
    // since it must not be used/saved afterwards. Particularly `ActiveService.Shutdown()`
    // must be the only place where this method is called and the service must never be used after that.
    public void Dispose()
    {
      // Uses the same remove-and-step-back loop as UnloadUnusedFactories, but disposes every
      // cached factory whether or not decoders are running.
      for (var i = 0; i < localRecognizerFactories.Count; i++)
      {
        localRecognizerFactories[i].Dispose();
        localRecognizerFactories.RemoveAt(i);
        i--;
      }
      mouseGridDecoderFactory?.Dispose();
    }

  }
}
