using Mibevex.Sun.Shared.Logic;

namespace Mibevex.Tests.Shared;

public class UrlFactoryTests
{
    [Fact]
    public void SpeechUrlCarriesFormatModelMicrophoneAndSession()
    {
        var session = Guid.NewGuid();
        var factory = new UrlFactory("127.0.0.1:5000", useSecureConnection: false);

        string url = factory.GetWebsocketSpeechUrl(16000, 1, "model-7", "USB mic", session, "word.exe", isWordReport: true);

        Assert.StartsWith("ws://127.0.0.1:5000/client/ws/speech?content-type=audio/x-raw,%20layout=(string)interleaved,%20rate=(int)16000,%20format=(string)S16LE,%20channels=(int)1&model-id=model-7", url);
        Assert.Contains("&microphone=USB%20mic", url);
        Assert.Contains($"&session-id={session}", url);
        Assert.EndsWith("&Application=word.exe&IsWordReport=true", url);
        Assert.StartsWith("wss://", new UrlFactory("host", true).GetWebsocketSpeechUrl(8000, 2, "m"));
    }
}
