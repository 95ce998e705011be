using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.Sun.TextBoxReader;
using Mibevex.Sun.TextBoxReader.LockedTextField;
using Mibevex.Sun.TextBoxReader.UiAutomation;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.TextFieldLock;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.TextTransfer;

/// <summary>
/// The paths that need no focus switch; switching the focus asks Windows.
/// </summary>
public class TextFieldLockServiceTests
{
    private class FakeField : IPersistentTextControl
    {
        public bool Exists = true;
        public TextBoxResult GetTextBox() => new() { FoundResult = Exists, Text = "", Caret = 0 };
        public void SendText(string text) { }
    }

    private class FakeFactory(LockTarget? target) : ILockedTextFieldFactory, ILockedTextFieldFocusProbe
    {
        public LockTarget? TryCreate() => target;
        public ILockedTextFieldFocusProbe CreateFocusProbe(LockTarget lockTarget) => this;
        public bool IsFocused() => true;
    }

    private class FakeNotifier : ILockNotifier
    {
        public readonly List<LockMessage> Shown = new();
        public void Show(LockMessage message) => Shown.Add(message);
    }

    private class NoFallback : IFocusSwitchFallback
    {
        public bool TryRun(LockTarget target, UiaFocusTarget element, Action transfer, ILockedTextFieldFocusProbe? probe = null) =>
            throw new InvalidOperationException("No focus switch was expected");
    }

    private static TextFieldLockService Service(LockTarget? target, FakeNotifier notifier) =>
        new(new FakeFactory(target), new NoFallback(), notifier, new FakeDictationBox(), new PrepareTextForInsertion(), NullLogger<TextFieldLockService>.Instance);

    private static readonly List<BaseAction> Hello = new() { new ActionText { Text = "hello" } };

    [Fact]
    public void Without_a_text_field_nothing_is_locked_and_transfers_go_their_usual_way()
    {
        var notifier = new FakeNotifier();
        var service = Service(null, notifier);

        service.Lock();

        Assert.False(service.IsLocked);
        Assert.Equal(new[] { LockMessage.NoTextFieldToLock }, notifier.Shown);
        Assert.False(service.TryTransfer(Hello, _ => throw new InvalidOperationException(), _ => throw new InvalidOperationException()));
    }

    [Fact]
    public void A_locked_field_with_the_focus_takes_the_transfer_and_a_vanished_one_releases_the_lock()
    {
        var field = new FakeField();
        var notifier = new FakeNotifier();
        var service = Service(new LockTarget(42, 4242, "target", true, null, field), notifier);
        var lockChanges = 0;
        service.LockChanged += (s, e) => lockChanges++;

        service.Lock();
        Assert.True(service.IsLocked);
        Assert.True(service.IsSingleLineTarget);
        Assert.Equal((IntPtr)42, service.TargetTopWindow);

        IReadOnlyList<BaseAction>? transferred = null;
        Assert.True(service.TryTransfer(Hello, actions => transferred = actions, _ => throw new InvalidOperationException()));
        Assert.Same(Hello, transferred);

        field.Exists = false;
        Assert.False(service.TryTransfer(Hello, _ => throw new InvalidOperationException(), _ => throw new InvalidOperationException()));
        Assert.False(service.IsLocked);
        Assert.Equal(2, lockChanges);
        // Without an element that takes the focus the lock holds the window only.
        Assert.Equal(new[] { LockMessage.LockedFallback, LockMessage.TextFieldUnavailable }, notifier.Shown);
    }
}
