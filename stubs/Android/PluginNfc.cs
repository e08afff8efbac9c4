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

/// <summary>One NDEF record: its payload as stored, and its text.</summary>
public sealed record NFCNdefRecord(byte[]? Payload, string? Message);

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
        var records = tag.Message?.GetRecords().Select(r => new NFCNdefRecord(r.GetPayload(), Message(r))).ToArray();
        OnMessageReceived?.Invoke(new TagInfo(Convert.ToHexString(tag.Id), Ndef.Get(tag)?.IsWritable ?? false, records));
    }

    // A text record: status byte (the language code's length), language code, text.
    private static string Message(NdefRecord r)
    {
        var p = r.GetPayload();
        return System.Text.Encoding.UTF8.GetString(p[(r.Tnf == NdefRecord.TnfWellKnown && r.GetTypeInfo() is [(byte)'T'] ? 1 + (p[0] & 0x3F) : 0)..]);
    }
}
