namespace Mibevex.SunWin.Logic.ViewModel;

/// <summary>A value offered for a worker option; a null value leaves the worker's own default.</summary>
public sealed record LocalWorkerOptionChoice(string? Value, string Text)
{
	public override string ToString() => Text;
}
