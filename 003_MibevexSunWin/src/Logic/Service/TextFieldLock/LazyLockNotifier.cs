using System;
using Mibevex.SunWin.Logic.ViewModel;
using Microsoft.Extensions.DependencyInjection;

namespace Mibevex.SunWin.Logic.Service.TextFieldLock;

/// <summary>
/// Shows lock messages on the speechbar. The speechbar's view model needs the lock service, which
/// needs a notifier, so the view model is resolved only when the first message is shown.
/// </summary>
public class LazyLockNotifier : ILockNotifier
{
    private readonly Lazy<ILockNotifier> notifier;

    public LazyLockNotifier(IServiceProvider serviceProvider)
    {
        notifier = new Lazy<ILockNotifier>(() => serviceProvider.GetRequiredService<SpeechbarViewModel>());
    }

    public void Show(LockMessage message)
    {
        notifier.Value.Show(message);
    }
}
