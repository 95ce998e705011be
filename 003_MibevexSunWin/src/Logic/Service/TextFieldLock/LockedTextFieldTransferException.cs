using System;

namespace Mibevex.SunWin.Logic.Service.TextFieldLock;

/// <summary>
/// Thrown by a transfer into the locked text field that did not go through.
/// </summary>
public class LockedTextFieldTransferException : Exception
{
    public LockedTextFieldTransferException() : base("The transfer into the locked text field failed") { }
}
