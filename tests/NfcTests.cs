/*
 * Drives PluginNfcService through NfcPhone.Touch, which reports a tag to CrossNFC.Current while it
 * listens and returns an intent carrying the tag under NfcAdapter.ExtraTag. Each test gets a new
 * instance whose constructor turns NFC back on and registers the services again, then takes the
 * NFC service from the locator. Writes take two steps: WriteTextAsync leaves a pending write, and
 * the test then passes an intent to TryWriteFromIntent to finish it.
 */
using Android.Content;
using Android.Nfc;
using App.Services.DeviceServices;
using Stubs.Phone;

namespace UniversalApp.DeviceServices.Tests;

public sealed class NfcTests
{
    private readonly PluginNfcService _nfc;

    public NfcTests()
    {
        NfcPhone.Enabled = true;
        DeviceServicesRegistration.Register();
        _nfc = (PluginNfcService)DeviceServiceLocator.Nfc;
    }

    [Fact]
    public async Task Scan_reads_a_touched_tag()
    {
        NfcTag? discovered = null;
        _nfc.TagDiscovered += (_, tag) => discovered = tag;
        var scan = _nfc.ScanAsync();

        // The first record is well-known type T, so Message skips 1 + (0x02 & 0x3F) = 3 bytes and
        // keeps "hello"; the second has TNF 5, so its whole payload "world" is read.
        NfcPhone.Touch(new Tag { Id = [0x04, 0xA1], Writable = false, Message = new([new(1, "T"u8.ToArray(), [], "\u0002enhello"u8.ToArray()), new(5, [], [], "world"u8.ToArray())]) });

        // Touch calls Discover synchronously while the scan listens, so the scan must already be
        // finished when Touch returns.
        Assert.True(scan.IsCompleted);
        var read = await scan;
        // The serial is the hex of the id bytes 04 and A1, and Writable = false makes IsWritable
        // false.
        Assert.Equal(new NfcTag("04A1", "hello | world", false), read);
        Assert.Same(read, discovered);
    }

    [Fact]
    public async Task Write_and_clear_put_a_text_record_on_the_tag()
    {
        var tag = new Tag { Id = [1] };
        var write = _nfc.WriteTextAsync("Hi");
        Assert.True(_nfc.HasPendingWrite);
        Assert.True(_nfc.TryWriteFromIntent(NfcPhone.Touch(tag)));
        Assert.True(await write);
        // The expected bytes are NdefMessage.ToByteArray of the single text record the service
        // wrote; the clear below writes a new message over it.
        Assert.Equal("D101055402656E4869", Convert.ToHexString(tag.Message!.ToByteArray()));

        var clear = _nfc.ClearTagAsync();
        _nfc.TryWriteFromIntent(NfcPhone.Touch(tag));
        Assert.True(await clear);
        Assert.Equal("D101035402656E", Convert.ToHexString(tag.Message!.ToByteArray()));
    }

    [Fact]
    public async Task Nfc_off_gives_null_and_false()
    {
        NfcPhone.Enabled = false;
        // With NFC off, a scan must give null and a write false without waiting for a tag.
        Assert.Null(await _nfc.ScanAsync());
        Assert.False(await _nfc.WriteTextAsync("x"));
    }

    [Fact]
    public async Task Cancel_and_StopScan_end_what_is_pending()
    {
        using var cts = new CancellationTokenSource();
        var scan = _nfc.ScanAsync(cts.Token);
        var write = _nfc.WriteTextAsync("x", cts.Token);
        // Cancelling the shared token ends both the pending scan and the pending write; StopScan
        // below does the same without a token.
        cts.Cancel();
        Assert.Null(await scan);
        Assert.False(await write);

        scan = _nfc.ScanAsync();
        write = _nfc.WriteTextAsync("x");
        _nfc.StopScan();
        Assert.Null(await scan);
        Assert.False(await write);
    }

    [Fact]
    public async Task Write_refuses_unfit_tags_and_intents()
    {
        // Before any write is requested here, an intent with no tag is refused.
        Assert.False(_nfc.TryWriteFromIntent(new Intent()));
        // Each tag fails in Ndef: a read-only one throws on write, an unformatted one gets no
        // Ndef, and the encoded "Hello" record (three header bytes, the type byte and five text
        // bytes at least) exceeds a capacity of 8.
        Tag[] unfit = [new() { Writable = false }, new() { Formatted = false }, new() { Capacity = 8 }];
        foreach (var intent in unfit.Select(NfcPhone.Touch).Append(new Intent()))
        {
            var write = _nfc.WriteTextAsync("Hello");
            // With a write pending, TryWriteFromIntent takes every intent, even one with no tag,
            // and the write reports false.
            Assert.True(_nfc.TryWriteFromIntent(intent));
            Assert.False(await write);
        }
    }
}
