/*
 * Holds an internal command action: a Name and an optional Execute delegate to invoke.
 */
using System;

#nullable enable

namespace Mibevex.SunWin.Model;

public class ActionExecuteCommand : BaseAction
{
	public Action? Execute { get; set; }

	public string? Name { get; set; }

	public ActionExecuteCommand() : base()
	{
		Type = ActionType.ExecuteCommand;
		Execute = Execute;
	}

	/// <summary>
	/// Equality checks Type and Name only, so actions whose Execute delegates differ still compare
	/// equal.
	/// </summary>
	public override bool Equals(object? obj)
	{
		if (obj is not ActionExecuteCommand eq)
		{
			return false;
		}
		return eq.Type == Type &&
			eq.Name == Name;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override string ToString()
	{
		return $"{nameof(ActionExecuteCommand)}: {Name}";
	}

	/// <summary>
	/// The copy shares the same Execute delegate reference as the original.
	/// </summary>
	public ActionExecuteCommand CreateCopy() => new()
	{
		Type = Type,
		Name = Name,
		Execute = Execute,
	};
}
