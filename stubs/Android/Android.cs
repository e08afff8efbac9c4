// Stand-ins for the .NET for Android members that the library's Android code calls (no Android workload
// here), and the phone's NFC side: NFC on or off, and touching a tag to the phone.
using Android.Content;
using Android.Nfc;

namespace Android.Runtime
{
    public sealed class PreserveAttribute : Attribute { public bool AllMembers { get; set; } }
}

namespace _Microsoft.Android.Resource.Designer
{
    public class Resource { }
}

namespace Android.Content
{
    public sealed class Intent
    {
        private readonly Dictionary<string, object> _extras = [];

        public Intent PutExtra(string name, object value) { _extras[name] = value; return this; }
        public object? GetParcelableExtra(string name) => _extras.GetValueOrDefault(name);
    }
}

namespace Android.Nfc
{
    public static class NfcAdapter { public const string ExtraTag = "android.nfc.extra.TAG"; }

    /// <summary>A tag: id, NDEF or not, writable, capacity in bytes, and the message it keeps.</summary>
    public sealed class Tag
    {
        public byte[] Id { get; init; } = [];
        public bool Formatted { get; init; } = true;
        public bool Writable { get; init; } = true;
        public int Capacity { get; init; } = 137;
        public NdefMessage? Message { get; set; }
    }

    public sealed class NdefRecord(short tnf, byte[]? type, byte[]? id, byte[]? payload)
    {
        public const short TnfWellKnown = 1;
        public static IList<byte>? RtdText { get; } = "T"u8.ToArray();

        public short Tnf => tnf;
        public byte[] GetTypeInfo() => type ?? [];
        public byte[] GetPayload() => payload ?? [];

        internal void Encode(List<byte> bytes, bool first, bool last)
        {
            byte[] t = type ?? [], i = id ?? [], p = GetPayload();
            var shortRecord = p.Length < 256;
            bytes.Add((byte)((first ? 0x80 : 0) | (last ? 0x40 : 0) | (shortRecord ? 0x10 : 0) | (i.Length > 0 ? 0x08 : 0) | (tnf & 7)));
            bytes.Add((byte)t.Length);
            if (shortRecord) bytes.Add((byte)p.Length);
            else bytes.AddRange([(byte)(p.Length >> 24), (byte)(p.Length >> 16), (byte)(p.Length >> 8), (byte)p.Length]);
            if (i.Length > 0) bytes.Add((byte)i.Length);
            bytes.AddRange([.. t, .. i, .. p]);
        }
    }

    /// <summary>An NDEF message; ToByteArray gives its NDEF encoding.</summary>
    public sealed class NdefMessage(NdefRecord[] records)
    {
        public NdefRecord[] GetRecords() => records;

        public byte[] ToByteArray()
        {
            var bytes = new List<byte>();
            for (var i = 0; i < records.Length; i++) records[i].Encode(bytes, i == 0, i == records.Length - 1);
            return [.. bytes];
        }
    }
}

namespace Android.Nfc.Tech
{
    public sealed class Ndef(Tag tag)
    {
        private bool _connected;

        public static Ndef? Get(Tag tag) => tag.Formatted ? new Ndef(tag) : null;
        public bool IsWritable => tag.Writable;
        public int MaxSize => tag.Capacity;
        public void Connect() => _connected = true;
        public void Close() => _connected = false;

        public void WriteNdefMessage(NdefMessage message)
        {
            if (!_connected || !IsWritable || message.ToByteArray().Length > MaxSize) throw new IOException();
            tag.Message = message;
        }
    }
}

namespace Stubs.Phone
{
    public static class NfcPhone
    {
        public static bool Enabled { get; set; } = true;

        /// <summary>Touches a tag to the phone: Plugin.NFC hears of it while listening; the app's activity gets the intent.</summary>
        public static Intent? Touch(Tag tag)
        {
            if (!Enabled) return null;
            Plugin.NFC.CrossNFC.Current.Discover(tag);
            return new Intent().PutExtra(NfcAdapter.ExtraTag, tag);
        }
    }
}
