using System;

namespace Mibevex.SunWin.Model
{
	/// <summary>
	/// Type of Action
	/// </summary>
	public enum ActionType
	{
		/// <summary>
		/// Newtonsoft writes enums as numbers by default, so inserting or reordering members would
		/// shift values read back from JSON written earlier.
		/// </summary>
		Recognition, // Recognition mode, used for speech commands
		Text,	// a Text input
		Keypress,	// a Keyboard interaction
		Shortcut,	// a Shortcut
		Run,	// a Run process
		ExecuteCommand, // An internal command execution
		Mousepress,	 // A mouse click
		MouseMove,	// A mouse move- either a relative or absolute move
		MouseScroll,  // A mouse scroll action
		Wait
	}

	public enum MousepressTypes
	{
		LeftClick,
		LeftDown,
		LeftUp,
		LeftDoubleClick,

		RightClick,
		RightDown,
		RightUp,
		RightDoubleClick,

		MiddleClick,
		MiddleDown,
		MiddleUp,
		MiddleDoubleClick,

		XClick,
		XDown,
		XUp,
		XDoubleClick,
	}

	public enum MoveType
	{
		Absolute,
		Relative
	}
	
	public enum ScrollDirection
	{
		Vertical,
		Horizontal
	}

	public abstract class BaseAction
	{
		/// <summary>
		/// Only derived constructors set this, and each one fixes it to its own kind.
		/// </summary>
		public ActionType Type { get; protected set; }

		protected BaseAction()
		{

		}
	}
}
