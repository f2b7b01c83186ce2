// Writes the game's XACT audio: "Honor in Vengeance audio engine.xgs", "Sound Bank.xsb" and "Wave Bank.xwb",
// in the layout that MonoGame 3.8.3 reads. Run by the game's build (Honor_in_Vengeance360.csproj);
// no XACT authoring tool runs on this platform. Every cue plays its own blank placeholder wave (silence).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

/// <summary>
/// An MSBuild task whose Execute writes the three audio files into OutputDirectory. The Cues table
/// drives all three files, so cue i, its sound and wave i always share one index.
/// </summary>
public class XactWriter : Task
{
    #region Cues

    const int SampleRate = 8000;
    /// <summary>
    /// Written as a padded 64-byte name into both the sound bank and the wave bank, so the two
    /// files name the same bank.
    /// </summary>
    const string WaveBankName = "Wave Bank";
    // 0 dB in XACT's one-byte volume code.
    const byte ZeroDecibels = 180;
    const byte LoopForever = 255;

    /// <summary>
    /// The cues Game1 asks for: name, seconds of sound, and whether it loops until Game1 stops it.
    /// </summary>
    static readonly (string name, double seconds, bool loops)[] Cues =
    {
        ("1", 4, false), ("2", 4, false), ("3", 4, false), ("4", 4, false), ("5", 4, false), ("6", 4, false), ("7", 4, false), ("8", 4, false),
        ("Battle Theme", 2, true), ("creditmusic", 55, false), ("criticaldamage", 2, false), ("damage50%", 2, false),
        ("explosion1", 1.5, false), ("explosion2", 1.5, false), ("introscenebgmusic", 2, true), ("menumove", 0.5, false),
        ("menumusic", 2, true), ("pausemenuintro", 1, false), ("player_accelerate", 2, true), ("player_idle", 2, true),
        ("ship_collide", 0.5, false), ("ship_collide_2", 0.5, false), ("ship_hit", 0.5, false), ("startpressed", 1, false),
        ("woklaser", 0.3, false), ("woklaser4", 0.3, false), ("woklaser6", 0.3, false),
    };

    #endregion

    [Required]
    public string OutputDirectory { get; set; }

    public override bool Execute()
    {
        Directory.CreateDirectory(OutputDirectory);
        int rpcCurveOffset;
        // The engine is written first because it works out where its Volume curve sits, and the
        // sound bank points every sound at that offset.
        File.WriteAllBytes(Path.Combine(OutputDirectory, "Honor in Vengeance audio engine.xgs"), WriteEngine(out rpcCurveOffset));
        File.WriteAllBytes(Path.Combine(OutputDirectory, "Sound Bank.xsb"), WriteSoundBank(rpcCurveOffset));
        File.WriteAllBytes(Path.Combine(OutputDirectory, "Wave Bank.xwb"), WriteWaveBank());
        return true;
    }

    #region Engine

    /// <summary>
    /// One category for every sound; the cue-instance variables Volume (public, -96..6 dB),
    /// Distance and OrientationAngle (for Apply3D); one curve from Volume to the sound's volume.
    /// </summary>
    static byte[] WriteEngine(out int rpcCurveOffset)
    {
        // The header bytes written from the XGSF tag through the two trailing zero ints add up to
        // 4 + 6 + 8 + 1 + 4 + 4 + 6 + 8 + 16 + 12 + 8 = 77. Adding a field there means changing
        // this, or every offset below shifts.
        const int HeaderSize = 77;
        var variables = new (string name, byte flags, float init, float min, float max)[]
        {
            ("Volume", 1 | 4, 0, -96, 6),
            ("Distance", 4, 0, 0, float.MaxValue),
            ("OrientationAngle", 4, 0, 0, 180),
        };
        // Sections follow the header back to back, so each offset is the previous one plus what is
        // written there: a 10-byte category record, 13 bytes a variable, then the curve's 5-byte
        // head and two 9-byte points. With three variables that gives categories 77, variables 87,
        // curve 126 and category names 149.
        int categoriesOffset = HeaderSize;
        int variablesOffset = categoriesOffset + 10;
        rpcCurveOffset = variablesOffset + 13 * variables.Length;
        int categoryNamesOffset = rpcCurveOffset + 5 + 2 * 9;
        // Names ends each name with a NUL, so "Default" takes 8 bytes and the variable names start
        // at 157.
        byte[] categoryNames = Names(new[] { "Default" });
        int variableNamesOffset = categoryNamesOffset + categoryNames.Length;

        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write(Encoding.ASCII.GetBytes("XGSF"));
        w.Write((ushort)46);
        w.Write((ushort)46);
        w.Write((ushort)0);
        w.Write(0L);
        w.Write((byte)1);
        w.Write((ushort)1);
        w.Write((ushort)variables.Length);
        w.Write(0);
        w.Write((ushort)1);
        w.Write((ushort)0);
        w.Write((ushort)0);
        w.Write(categoriesOffset);
        w.Write(variablesOffset);
        w.Write(0L);
        w.Write(0L);
        w.Write(categoryNamesOffset);
        w.Write(variableNamesOffset);
        w.Write(rpcCurveOffset);
        w.Write(0);
        w.Write(0);

        // The single category record, exactly the 10 bytes stepped over between categoriesOffset
        // and variablesOffset.
        w.Write((byte)255);
        w.Write((ushort)0);
        w.Write((ushort)0);
        w.Write((byte)0);
        w.Write((ushort)0xFFFF);
        w.Write(ZeroDecibels);
        w.Write((byte)0);

        foreach (var variable in variables)
        {
            w.Write(variable.flags);
            w.Write(variable.init);
            w.Write(variable.min);
            w.Write(variable.max);
        }

        // Volume -96..6 gives the sound -96..6 dB (in hundredths of a decibel).
        w.Write((ushort)0);
        // Point count; it matches the two points written next and the 2 * 9 bytes reserved for
        // them.
        w.Write((byte)2);
        w.Write((ushort)0);
        // Each point is an x on Volume, a y in hundredths of a decibel and a trailing byte: -96 *
        // 100 = -9600, and 6 gives 600.
        w.Write(-96f);
        w.Write(-9600f);
        w.Write((byte)0);
        w.Write(6f);
        w.Write(600f);
        w.Write((byte)0);

        w.Write(categoryNames);
        w.Write(Names(Array.ConvertAll(variables, v => v.name)));
        return stream.ToArray();
    }

    #endregion

    #region Sound bank

    /// <summary>
    /// One simple cue a name, each with its own sound on the Volume curve. A one-shot sound plays its wave once;
    /// a looping one is a complex sound whose single clip plays its wave with an endless loop.
    /// </summary>
    static byte[] WriteSoundBank(int rpcCurveOffset)
    {
        // The SDBK tag and the header fields through the two zero fields after the wave-bank-names
        // offset add up to 74 bytes; the sections follow back to back from here.
        const int HeaderSize = 74;
        byte[] cueNames = Names(Array.ConvertAll(Cues, c => c.name));
        int waveBankNamesOffset = HeaderSize;
        int cueNamesOffset = waveBankNamesOffset + 64;
        int simpleCuesOffset = cueNamesOffset + cueNames.Length;
        int soundsOffset = simpleCuesOffset + 5 * Cues.Length;

        // Sounds are built in their own stream first: a record's length depends on whether it
        // loops, and each simple cue needs its sound's absolute offset, which is soundsOffset plus
        // the stream length so far.
        var sounds = new MemoryStream();
        var s = new BinaryWriter(sounds);
        var soundOffsets = new int[Cues.Length];
        // A looping sound must point at an event table that is written after all the sounds. This
        // list keeps where each placeholder sits in the sounds stream and which wave index that
        // table plays.
        var eventTables = new List<(int patchAt, int track)>();
        for (int i = 0; i < Cues.Length; i++)
        {
            soundOffsets[i] = soundsOffset + (int)sounds.Length;
            bool loops = Cues[i].loops;
            s.Write((byte)(loops ? 0x03 : 0x02));
            s.Write((ushort)0);
            s.Write(ZeroDecibels);
            s.Write((short)0);
            s.Write((byte)0);
            s.Write((ushort)0);
            if (loops)
            {
                s.Write((byte)1);
            }
            else
            {
                // A one-shot sound names its wave directly: index i, matching entry i of the wave
                // bank.
                s.Write((ushort)i);
                s.Write((byte)0);
            }
            s.Write((ushort)7);
            s.Write((byte)1);
            s.Write(rpcCurveOffset);
            if (loops)
            {
                s.Write(ZeroDecibels);
                // Position of the int written next, a zero placeholder that the loop below
                // overwrites with the event table's absolute offset.
                eventTables.Add(((int)sounds.Length, i));
                s.Write(0);
                s.Write((ushort)0);
                s.Write((ushort)0);
            }
        }
        // Event tables go after every sound, so their offsets are known only here. Each table is
        // written at the end, then the stream seeks back to patch its placeholder and returns to
        // the end so the next table does not overwrite this one.
        foreach (var table in eventTables)
        {
            int offset = soundsOffset + (int)sounds.Length;
            s.Write((byte)1);
            s.Write(1);
            s.Write((ushort)0);
            s.Write((byte)0);
            s.Write((byte)0);
            s.Write((ushort)table.track);
            s.Write((byte)0);
            s.Write(LoopForever);
            s.Write((ushort)0);
            s.Write((ushort)0);
            long end = sounds.Position;
            sounds.Position = table.patchAt;
            s.Write(offset);
            sounds.Position = end;
        }

        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write(Encoding.ASCII.GetBytes("SDBK"));
        w.Write((ushort)46);
        w.Write((ushort)43);
        w.Write((ushort)0);
        w.Write(0L);
        w.Write((byte)1);
        w.Write((ushort)Cues.Length);
        w.Write((ushort)0);
        w.Write(0);
        w.Write((byte)1);
        w.Write((ushort)Cues.Length);
        // Byte length of the cue-name table, cast to ushort; the cast keeps only the low 16 bits,
        // so names totalling more than 65535 bytes would wrap.
        w.Write((ushort)cueNames.Length);
        w.Write((ushort)0);
        w.Write(simpleCuesOffset);
        w.Write(0);
        w.Write(cueNamesOffset);
        w.Write(0L);
        w.Write(0);
        w.Write(waveBankNamesOffset);
        w.Write(0L);
        w.Write(0);
        w.Write(Padded(WaveBankName, 64));
        w.Write(cueNames);
        foreach (int offset in soundOffsets)
        {
            w.Write((byte)0);
            w.Write(offset);
        }
        w.Write(sounds.ToArray());
        return stream.ToArray();
    }

    #endregion

    #region Wave bank

    /// <summary>
    /// An in-memory wave bank with one silent 16-bit mono PCM wave a cue.
    /// </summary>
    static byte[] WriteWaveBank()
    {
        // The tag and two ints, then five (offset, length) pairs, 52 bytes in all; the pairs below
        // describe the bank data, the entries, two empty segments and the wave data.
        const int HeaderSize = 4 + 4 + 4 + 5 * 8;
        // Two ints, the 64-byte name and three more ints make 84 bytes, so the entries start at
        // 136.
        const int BankDataSize = 4 + 4 + 64 + 4 + 4 + 4;
        const int EntrySize = 24;
        int metadataOffset = HeaderSize + BankDataSize;
        // Each entry is six ints; with 27 cues the entries take 648 bytes and the wave data starts
        // at 784.
        int waveDataOffset = metadataOffset + EntrySize * Cues.Length;
        // Bytes per wave are samples times 2 for 16-bit mono: a 4-second cue is 32000 samples or
        // 64000 bytes, and a 1.5-second cue is 24000 bytes.
        var lengths = Array.ConvertAll(Cues, c => (int)(c.seconds * SampleRate) * 2);
        int waveDataLength = 0;
        foreach (int length in lengths)
        {
            waveDataLength += length;
        }

        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write(Encoding.ASCII.GetBytes("WBND"));
        w.Write(46);
        w.Write(46);
        w.Write(HeaderSize);
        w.Write(BankDataSize);
        w.Write(metadataOffset);
        w.Write(EntrySize * Cues.Length);
        w.Write(0L);
        w.Write(0L);
        w.Write(waveDataOffset);
        w.Write(waveDataLength);

        w.Write(0);
        w.Write(Cues.Length);
        w.Write(Padded(WaveBankName, 64));
        w.Write(EntrySize);
        w.Write(0);
        w.Write(2);

        // Format: PCM, 1 channel, the sample rate, 2-byte blocks.
        int format = (1 << 2) | (SampleRate << 5) | (2 << 23);
        // Offsets count from the start of the wave data with the waves end to end: the first at 0,
        // the second (4 s) at 64000.
        int offset = 0;
        foreach (int length in lengths)
        {
            w.Write(0);
            w.Write(format);
            w.Write(offset);
            w.Write(length);
            w.Write(0);
            w.Write(0);
            offset += length;
        }
        w.Write(new byte[waveDataLength]);
        return stream.ToArray();
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Joins the names with NUL and adds a final NUL, so each name gets one terminator; an empty
    /// array gives a single NUL byte.
    /// </summary>
    static byte[] Names(string[] names)
    {
        return Encoding.UTF8.GetBytes(string.Join("\0", names) + "\0");
    }

    static byte[] Padded(string text, int size)
    {
        byte[] bytes = new byte[size];
        Encoding.ASCII.GetBytes(text).CopyTo(bytes, 0);
        return bytes;
    }

    #endregion
}
