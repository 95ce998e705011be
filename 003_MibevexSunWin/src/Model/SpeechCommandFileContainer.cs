/*
 * Wraps speech commands with a timestamp for saving to a file.
 */
using System;
using System.Collections.Generic;

#nullable enable

namespace Mibevex.SunWin.Model;

/// <summary>
/// File container for SpeechCommands.
/// </summary>
public class SpeechCommandFileContainer
{
	public DateTimeOffset Timestamp { get; set; } = DateTimeOffset.Now;
	public IEnumerable<SpeechCommand> SpeechCommands { get; set; } = Array.Empty<SpeechCommand>();

	public SpeechCommandFileContainer()
	{
	}

	/// <summary>
	/// Clears Execute in place on every ExecuteCommand action of the passed commands, so the
	/// caller's objects lose their delegates too.
	/// </summary>
	public SpeechCommandFileContainer(IEnumerable<SpeechCommand> speechCommands)
	{
		foreach (var command in speechCommands)
		{
			foreach (var action in command.Actions)
			{
				if (action is ActionExecuteCommand executeCmd)
				{
					executeCmd.Execute = null;
				}
			}
		}

		SpeechCommands = speechCommands;
	}
}
