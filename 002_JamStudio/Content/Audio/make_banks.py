#!/usr/bin/env python3
"""Writes the placeholder XACT banks the game loads (PC layout, as MonoGame 3.8.3 reads it).

MyGameAudio.xgs: the categories "Default" and "Music" and the cue variables Volume and Pitch,
with an RPC curve that makes Volume scale a sound's loudness.
Wave Bank.xwb / Sound Bank.xsb: one silent wave and one cue per effect name the game asks for.
Wave Bank Music.xwb / Sound Bank Music.xsb: the "MainMenu" music, a silent looping wave.
Run it from this folder: python3 make_banks.py
"""
import struct

DRUMS = ["Snare Drum Dry", "Hi Hat Closed Dry", "Tom Dry", "Crash Cymbal", "Floor Tom Dry", "Kick Drum Dry"]
GUITAR = ["Rock Distort " + n for n in
          ["E", "F", "F# 2", "G", "G# 2", "A", "B", "C", "C# 2", "D# 2", "High E", "high F# 2", "high G# 2", "high A# 2"]]
EFFECTS = DRUMS + ["KickDrum"] + GUITAR
MUSIC = ["MainMenu"]
RATE = 22050
SILENCE = bytes(RATE // 10 * 2)  # 0.1 s of 16-bit mono silence

CATEGORIES = ["Default", "Music"]
VARIABLES = [("Volume", 1.0, 0.0, 1.0), ("Pitch", 0.0, -1.0, 1.0)]
# Volume (variable 0) to loudness in 1/100 dB.
VOLUME_CURVE = [(0.0, -9600.0), (0.01, -4000.0), (0.1, -2000.0), (0.25, -1204.0), (0.5, -602.0), (1.0, 0.0)]


def xgs():
    categories = b"".join(struct.pack("<BHHBHBB", 0xFF, 0, 0, 0, 0xFFFF if i == 0 else 0, 0xB4, 2)
                          for i in range(len(CATEGORIES)))
    variables = b"".join(struct.pack("<Bfff", 0x05, init, lo, hi) for _, init, lo, hi in VARIABLES)
    curve = struct.pack("<HBH", 0, len(VOLUME_CURVE), 0) + b"".join(
        struct.pack("<ffB", x, y, 0) for x, y in VOLUME_CURVE)
    category_names = b"".join(n.encode() + b"\0" for n in CATEGORIES)
    variable_names = b"".join(n.encode() + b"\0" for n, *_ in VARIABLES)
    header_size = 77
    cat_off = header_size
    var_off = cat_off + len(categories)
    rpc_off = var_off + len(variables)
    cat_names_off = rpc_off + len(curve)
    var_names_off = cat_names_off + len(category_names)
    none = 0xFFFFFFFF
    header = struct.pack("<4sHHHQBHHHHHHHIIIIIIIIIII", b"XGSF", 46, 42, 0, 0, 3,
                         len(CATEGORIES), len(VARIABLES), 16, 16, 1, 0, 0,
                         cat_off, var_off, none, none, none, none,
                         cat_names_off, var_names_off, rpc_off, none, none)
    assert len(header) == header_size
    return header + categories + variables + curve + category_names + variable_names, rpc_off


def xwb(bank_name, waves):
    header_size, bank_size = 52, 96
    meta_off = header_size + bank_size
    data_off = meta_off + 24 * len(waves)
    mini = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)
    meta, offset = b"", 0
    for wave in waves:
        meta += struct.pack("<IIIIII", (len(wave) // 2) << 4, mini, offset, len(wave), 0, 0)
        offset += len(wave)
    data = b"".join(waves)
    segments = [(header_size, bank_size), (meta_off, len(meta)), (0, 0), (0, 0), (data_off, len(data))]
    header = struct.pack("<4sII", b"WBND", 46, 44) + b"".join(struct.pack("<II", *s) for s in segments)
    bank = struct.pack("<II64sIII", 0, len(waves), bank_name.encode(), 24, 64, 4) + bytes(bank_size - 84)
    return header + bank + meta + data


def xsb(cues, wave_bank_name, category, looping, rpc_offset):
    header_size = 74
    names_block = b"".join(c.encode() + b"\0" for c in cues)
    wave_bank_names_off = header_size + 64
    sounds_off = wave_bank_names_off + 64
    sounds = b""
    sound_offsets = []
    for track in range(len(cues)):
        sound_offsets.append(sounds_off + len(sounds))
        rpc = struct.pack("<HBI", 7, 1, rpc_offset)
        if looping:
            # A complex sound with one clip whose PlayWave event loops for ever.
            sounds += struct.pack("<BHBhBHB", 0x01 | 0x02, category, 0xB4, 0, 0, 0, 1) + rpc
            event_off = sounds_off + len(sounds) + 9
            sounds += struct.pack("<BIHH", 0xB4, event_off, 0, 0)
            sounds += struct.pack("<B", 1) + struct.pack("<IHBBHBBHH", 1, 0, 0, 0, track, 0, 255, 0, 0)
        else:
            sounds += struct.pack("<BHBhBHHB", 0x02, category, 0xB4, 0, 0, 0, track, 0) + rpc
    cues_off = sounds_off + len(sounds)
    simple_cues = b"".join(struct.pack("<BI", 0, o) for o in sound_offsets)
    names_off = cues_off + len(simple_cues)
    none = 0xFFFFFFFF
    header = struct.pack("<4sHHHQBHHHHBHHHIIIIIIIIII", b"SDBK", 46, 43, 0, 0, 1,
                         len(cues), 0, 0, len(cues), 1, len(cues), len(names_block), 0,
                         cues_off, none, names_off, none, none, none, wave_bank_names_off, none, none, sounds_off)
    assert len(header) == header_size
    return (header + b"Sound Bank".ljust(64, b"\0") + wave_bank_name.encode().ljust(64, b"\0")
            + sounds + simple_cues + names_block)


if __name__ == "__main__":
    settings, rpc_offset = xgs()
    files = {
        "MyGameAudio.xgs": settings,
        "Wave Bank.xwb": xwb("Wave Bank", [SILENCE] * len(EFFECTS)),
        "Sound Bank.xsb": xsb(EFFECTS, "Wave Bank", 0, False, rpc_offset),
        "Wave Bank Music.xwb": xwb("Wave Bank Music", [SILENCE] * len(MUSIC)),
        "Sound Bank Music.xsb": xsb(MUSIC, "Wave Bank Music", 1, True, rpc_offset),
    }
    for name, data in files.items():
        with open(name, "wb") as f:
            f.write(data)
