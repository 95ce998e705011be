namespace Mibevex.Sun.Shared.SpeechCommands;

/// <summary>
/// Execute holds a delegate that is never serialized; the file container also clears it before saving.
/// </summary>
public class ActionExecuteCommand : BaseAction
{
    [Newtonsoft.Json.JsonIgnore]
    public Action? Execute { get; set; } = null;
    public string? Name { get; set; }

    public ActionExecuteCommand() : base()
    {
        Type = ActionType.ExecuteCommand;
        Execute = Execute;
    }

    /// <summary>
    /// Execute is left out of equality, so two commands with the same Name are equal whatever
    /// delegate they hold.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is not ActionExecuteCommand other)
        {
            return false;
        }

        return other.Type == this.Type &&
               other.Name == this.Name;
    }

    /// <summary>
    /// Hashes the same fields that Equals compares, so instances that are Equal hash alike in
    /// hash-based collections.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Type, Name);
    }

    public override string ToString()
    {
        return "ActionExecuteCommand: " + Name;
    }

    public ActionExecuteCommand CreateCopy()
    {
        return new ActionExecuteCommand()
        {
            Type = Type,
            Name = Name,
            Execute = Execute
        };
    }
}
