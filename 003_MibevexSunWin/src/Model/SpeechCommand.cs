/*
 * Models a speech command: its trigger phrases, flags and the ordered actions it runs, with
 * property changes sent through SetField. Reading Triggers or Name can fill in data lazily: the
 * obsolete single Trigger moves into the list, and the first trigger becomes the Name. DeepClone
 * copies the whole object through a JSON round trip.
 */
using Mibevex.Sun.Shared.Logic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Newtonsoft.Json;

#nullable enable

namespace Mibevex.SunWin.Model;

public class SpeechCommand : BaseNotifyPropertyChanged, INotifyPropertyChanged
{
	public string? Name
	{
		get
		{
			// A blank name is replaced by the first trigger and stored directly, bypassing
			// SetField. Example: _Name "", Trigger "lights on" and an empty list give Name "lights
			// on" and Triggers ["lights on"].
			if (string.IsNullOrWhiteSpace(_Name) && Triggers.Count > 0)
			{
				_Name = Triggers.First();
			}
			return _Name;
		}
		set => SetField(ref _Name, value);
	}
	private string? _Name = "";

	public string? Description
	{
		get => _Description;
		set => SetField(ref _Description, value);
	}
	private string? _Description = "";

	public bool IsEnabled
	{
		get => _IsEnabled;
		set => SetField(ref _IsEnabled, value);
	}
	private bool _IsEnabled = true;

	public bool IsFullWord
	{
		get => _IsFullWord;
		set => SetField(ref _IsFullWord, value);
	}
	private bool _IsFullWord = true;

	public bool IsTriggerIsolated
	{
		get => _IsTriggerIsolated;
		set => SetField(ref _IsTriggerIsolated, value);
	}
	private bool _IsTriggerIsolated = false;

	[Obsolete]
	public string? Trigger {
		get => _Trigger;
		set => SetField(ref _Trigger, value);
	}
	private string? _Trigger;

	public List<string> Triggers
	{
		get
		{
			// Moves the obsolete Trigger into an empty list on read, changing the list without
			// notification.
			if (_Triggers.Count == 0 && !string.IsNullOrEmpty(Trigger))
			{
				_Triggers.Add(Trigger);
			}

			return _Triggers;
		}
		set => SetField(ref _Triggers, value);
	}
	private List<string> _Triggers = new();

	public List<BaseAction> Actions
	{
		get => _Actions;
		set => SetField(ref _Actions, value);
	}
	private List<BaseAction> _Actions = new();

	public SpeechCommand DeepClone(IReadOnlyDictionary<string, ICommand>? applicationExecuteCommands)
	{
		var json = JsonConvert.SerializeObject(this);
		// Deserialization goes through a converter built with applicationExecuteCommands, which
		// may be null; the clone shares no lists with the original.
		var clone = JsonConvert.DeserializeObject<SpeechCommand>(json, 
			new SpeechCommandActionJsonConverter(applicationExecuteCommands));
		return clone!;
	}

	public override string ToString()
	{
		return $"" +
			$"{Name} - " +
			$"Enabled: {IsEnabled}, " +
			$"Triggers: ['{string.Join("','", Triggers)}'], " +
			$"Actions: ['{string.Join("','", Actions)}']";
	}
}
