#!/usr/bin/env python3
# Writes the game's blank placeholder content into Content/: flat PNGs, a silent Ogg Vorbis song
# with its .xnb, and the pattern effect as an MGFX .xnb (GLSL, DesktopGL). Run: python3 make-content.py
import os, struct, zlib

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "Content")


def png(name, w, h, rgba):
    row = b"\0" + bytes(rgba) * w
    chunk = lambda t, d: struct.pack(">I", len(d)) + t + d + struct.pack(">I", zlib.crc32(t + d))
    data = (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", w, h, 8, 6, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(row * h, 9)) + chunk(b"IEND", b""))
    path = os.path.join(ROOT, name + ".png")
    os.makedirs(os.path.dirname(path), exist_ok=True)
    open(path, "wb").write(data)


def s7(s):  # .NET BinaryWriter string: 7-bit length, UTF-8
    b, n, out = s.encode(), len(s.encode()), b""
    while n >= 0x80:
        out += bytes([n & 0x7F | 0x80]); n >>= 7
    return out + bytes([n]) + b


def xnb(name, readers, body):
    payload = bytes([len(readers)]) + b"".join(s7(r) + struct.pack("<i", 0) for r in readers) + b"\0" + body
    open(os.path.join(ROOT, name + ".xnb"), "wb").write(b"XNBd\x05\x00" + struct.pack("<I", 10 + len(payload)) + payload)


class Bits:  # Vorbis packs bits least significant first
    def __init__(self): self.bits = []
    def put(self, v, n): self.bits += [(v >> i) & 1 for i in range(n)]
    def bytes(self):
        self.bits += [0] * (-len(self.bits) % 8)
        return bytes(sum(b << i for i, b in enumerate(self.bits[k:k + 8])) for k in range(0, len(self.bits), 8))


def ogg_page(packets, seq, granule, flags):
    lacing, body = b"", b""
    for p in packets:
        lacing += b"\xff" * (len(p) // 255) + bytes([len(p) % 255]); body += p
    page = b"OggS\0" + bytes([flags]) + struct.pack("<qIII", granule, 1, seq, 0) + bytes([len(lacing)]) + lacing + body
    crc = 0
    for byte in page:
        crc ^= byte << 24
        for _ in range(8):
            crc = ((crc << 1) ^ 0x04C11DB7 if crc & 0x80000000 else crc << 1) & 0xFFFFFFFF
    return page[:22] + struct.pack("<I", crc) + page[26:]


def silent_ogg(rate, packets):
    ident = b"\x01vorbis" + struct.pack("<IBIiii", 0, 1, rate, 0, 0, 0) + bytes([8 | 11 << 4, 1])
    comment = b"\x03vorbis" + struct.pack("<I", 11) + b"placeholder" + struct.pack("<I", 0) + b"\x01"
    b = Bits()
    for c in b"\x05vorbis": b.put(c, 8)
    b.put(0, 8); b.put(0x564342, 24); b.put(1, 16); b.put(2, 24); b.put(0, 2); b.put(0, 5); b.put(0, 5); b.put(0, 4)  # 1 codebook
    b.put(0, 6); b.put(0, 16)                                                     # time domain
    b.put(0, 6); b.put(1, 16); b.put(0, 5); b.put(1, 2); b.put(7, 4)              # floor 1, no partitions
    b.put(0, 6); b.put(0, 16); b.put(0, 24); b.put(0, 24); b.put(0, 24); b.put(0, 6); b.put(0, 8); b.put(0, 3); b.put(0, 1)  # residue 0, empty
    b.put(0, 6); b.put(0, 16); b.put(0, 1); b.put(0, 1); b.put(0, 2); b.put(0, 8); b.put(0, 8); b.put(0, 8)  # mapping
    b.put(0, 6); b.put(0, 1); b.put(0, 16); b.put(0, 16); b.put(0, 8)             # one short-block mode
    b.put(1, 1)
    audio = [b"\0"] * packets  # each: audio packet, floor unused -> silence, 128 samples after the first
    return (ogg_page([ident], 0, 0, 2) + ogg_page([comment, b.bytes()], 1, 0, 0)
            + ogg_page(audio, 2, (packets - 1) * 128, 4)), (packets - 1) * 128 * 1000 // rate


PATTERN_PS = b"""#ifdef GL_ES
precision mediump float;
#endif
uniform vec4 ps_uniforms_vec4[1];
uniform sampler2D ps_s0;
uniform sampler2D ps_s1;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
	vec4 sprite = texture2D(ps_s0, vTexCoord0.xy);
	vec4 pattern = texture2D(ps_s1, vTexCoord0.xy * ps_uniforms_vec4[0].xy);
	gl_FragColor = vec4(pattern.rgb, sprite.a) * vFrontColor;
}
"""


def effect():
    i32 = lambda v: struct.pack("<i", v)
    sampler = lambda slot, wrap, name, param: (bytes([0, slot, slot, wrap]) + (bytes([0, 0, 0, 0, 0, 0, 0, 0]) + i32(0) + i32(0) + struct.pack("<f", 0) if wrap else b"") + s7(name) + bytes([param]))
    m = b"MGFX" + bytes([10, 0]) + i32(0x43686D31)
    m += i32(1) + s7("ps_uniforms_vec4") + struct.pack("<h", 16) + i32(1) + i32(0) + struct.pack("<H", 0)
    m += i32(1) + b"\0" + i32(len(PATTERN_PS)) + PATTERN_PS + bytes([2]) + sampler(0, 0, "ps_s0", 1) + sampler(1, 1, "ps_s1", 2) + bytes([1, 0, 0])
    param = lambda cls, typ, name, rows, cols, data: bytes([cls, typ]) + s7(name) + s7("") + i32(0) + bytes([rows, cols]) + i32(0) + i32(0) + data
    m += i32(3) + param(1, 3, "PatternScale", 1, 2, struct.pack("<ff", 1, 1)) + param(3, 7, "Texture", 0, 0, b"") + param(3, 7, "PatternTexture", 0, 0, b"")
    m += i32(1) + s7("Pattern") + i32(0) + i32(1) + s7("P0") + i32(0) + i32(-1) + i32(0) + b"\0\0\0" + b"MGFX"
    xnb("ChameleonEffect", ["Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework"], b"\x01" + i32(len(m)) + m)


def main():
    green, popo, copper = (60, 170, 60, 255), (40, 60, 160, 255), (20, 30, 90, 255)
    png("white", 4, 4, (255, 255, 255, 255))
    png("title-card", 4, 4, (40, 60, 90, 255))
    png("end-card", 4, 4, (30, 80, 50, 255))
    png("credits-card", 4, 4, (60, 60, 60, 255))
    png("background-plain", 64, 64, (200, 200, 200, 255))
    png("missingpainting-shadow", 120, 120, (255, 255, 255, 255))
    png("exit-doorway", 20, 200, (0, 0, 0, 100))
    png("camera_fov", 256, 200, (255, 255, 120, 60))
    png("cham_segway", 120, 150, green)
    for anim, n, size, col in [("cham_walk", 8, (56, 150), green), ("cham_stand", 1, (56, 150), green),
                               ("cham_jump", 1, (56, 150), green), ("cham_tongue", 4, (56, 150), green),
                               ("cham_defeat", 3, (56, 150), (120, 60, 60, 255)),
                               ("popo_walk", 6, (62, 112), popo), ("popo_stand", 1, (62, 112), popo), ("popo_jump", 1, (62, 112), popo),
                               ("copper_walk", 4, (75, 155), copper), ("copper_stand", 1, (75, 155), copper), ("copper_jump", 1, (75, 155), copper),
                               ("cam_on", 4, (8, 8), (220, 40, 40, 255)), ("cam_off", 4, (8, 8), (90, 90, 90, 255)),
                               ("elevator_frame", 1, (200, 180), (0, 0, 0, 0)),
                               ("switch_on", 1, (6, 10), (40, 200, 40, 255)), ("switch_off", 1, (6, 10), (200, 40, 40, 255))]:
        for i in range(n):
            png("frames/%s%02d" % (anim, i), size[0], size[1], col)
    for i in range(6):  # the door fades out as it opens
        png("frames/elevator_open%02d" % i, 200, 180, (150, 150, 160, 255 - 51 * i))
    for name, col in [("wall", (110, 100, 90, 255)), ("floor", (80, 80, 80, 255)), ("exit-door", (90, 60, 30, 255)),
                      ("wallpaper-green", (70, 130, 70, 255)), ("wallpaper-blue", (70, 90, 150, 255)), ("wallpaper-red", (150, 70, 70, 255))]:
        png(name, 50, 50, col)
    png("Paintings/Painting_portrait", 120, 160, (200, 170, 60, 255))
    png("Paintings/Painting_landscape", 180, 120, (60, 140, 170, 255))
    png("Tutorials/level1", 4, 4, (50, 50, 80, 255))
    song, ms = silent_ogg(8000, 64)
    open(os.path.join(ROOT, "YvalainReconciliation.ogg"), "wb").write(song)
    xnb("YvalainReconciliation", ["Microsoft.Xna.Framework.Content.SongReader, MonoGame.Framework",
                                  "Microsoft.Xna.Framework.Content.Int32Reader, MonoGame.Framework"],
        b"\x01" + s7("YvalainReconciliation.ogg") + b"\x02" + struct.pack("<i", ms))
    effect()


main()
