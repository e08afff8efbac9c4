// Replacement for Plugin.NFC, which is not served here: the members the library calls, reading tags
// through the Android stand-ins.
using Android.Nfc;
using Android.Nfc.Tech;

namespace Plugin.NFC;

public interface ITagInfo
{
    string? SerialNumber { get; }
    bool IsWritable { get; }
    NFCNdefRecord[]? Records { get; }
}

public sealed record TagInfo(string? SerialNumber, bool IsWritable, NFCNdefRecord[]? Records) : ITagInfo;

/// <summary>One NDEF record; Payload is the record's payload as stored.</summary>
public sealed record NFCNdefRecord(byte[]? Payload);

public static class CrossNFC
{
    public static bool IsSupported => true;
    public static NfcReader Current { get; } = new();
}

/// <summary>Reads tags that Android reports while listening.</summary>
public sealed class NfcReader
{
    private bool _listening;

    public bool IsEnabled => Stubs.Phone.NfcPhone.Enabled;
    public event Action<ITagInfo>? OnMessageReceived;
    public void StartListening() => _listening = true;
    public void StopListening() => _listening = false;

    internal void Discover(Tag tag)
    {
        if (!_listening) return;
        var records = tag.Message?.GetRecords().Select(r => new NFCNdefRecord(r.GetPayload())).ToArray();
        OnMessageReceived?.Invoke(new TagInfo(Convert.ToHexString(tag.Id), Ndef.Get(tag)?.IsWritable ?? false, records));
    }
}
