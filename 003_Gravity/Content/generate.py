#!/usr/bin/env python3
"""Writes the content files the MonoGame content builder cannot make here, into generated/ beside this script.

Run by Content.targets before every build (python3, standard library only; it rewrites a file only when its
bytes change, so builds stay incremental and two projects may run it at once):

  generated/*.png            blank white placeholders that Content.mgcb builds into the texture XNBs
  generated/Effects/*.xnb    placeholder MGFX (OpenGL) effects: every parameter and technique name the code uses,
                             one plain GLSL pass (position through the matrices the code sets, colour x texture)
  generated/GUI Templates/*.xnb, generated/Particle Systems/*.xnb
                             the XML files of the folders of the same name, wrapped in an XNB naming the engine's reader
  generated/HUD/Animated/Loading.xnb   a one-sprite SpriteSheet (LorlaRix.Graphics.SpriteSheetReader)
  generated/Music/*.xnb      Song XNBs for the media stand-in's SongReader, naming the .ogg beside them (Music/*.ogg)
  generated/Sounds/Gravity.xgs/.xwb/.xsb   blank XACT banks: categories Global/Default/Music, the cues below, silent PCM

Formats: MonoGame 3.8.3's own readers (Effect, EffectReader, ContentTypeReaderManager, AudioEngine, WaveBank,
SoundBank, XactSound, XactClip).
"""
import glob
import os
import struct
import sys
import zlib

HERE = os.path.dirname(os.path.abspath(__file__))
OUT = os.path.join(HERE, 'generated')

ENGINE = 'LorlaRix'   # assembly of the engine's content readers
GAME = 'Gravity'      # assembly of the game (and of the media stand-in)


def put(relpath, data):
    """Writes generated/relpath unless it already holds these bytes."""
    path = os.path.join(OUT, relpath)
    try:
        with open(path, 'rb') as f:
            if f.read() == data:
                return
    except OSError:
        pass
    os.makedirs(os.path.dirname(path), exist_ok=True)
    tmp = '%s.%d.tmp' % (path, os.getpid())
    with open(tmp, 'wb') as f:
        f.write(data)
    os.replace(tmp, path)


# ---------------------------------------------------------------- binary helpers (BinaryWriter conventions)
def v7(n):
    b = bytearray()
    while n >= 0x80:
        b.append((n & 0x7f) | 0x80)
        n >>= 7
    b.append(n)
    return bytes(b)


def s7(s):
    b = s.encode('utf-8')
    return v7(len(b)) + b


def i32(n):
    return struct.pack('<i', n)


def xnb(readers, body):
    """Uncompressed DesktopGL XNB: reader list, no shared resources, body (which starts with the primary reader index)."""
    data = v7(len(readers)) + b''.join(s7(r) + i32(0) for r in readers) + v7(0) + body
    return b'XNBd' + bytes([5, 0]) + i32(10 + len(data)) + data


# ---------------------------------------------------------------- textures
def png(width, height):
    """A white, opaque RGBA PNG."""
    def chunk(kind, payload):
        return struct.pack('>I', len(payload)) + kind + payload + struct.pack('>I', zlib.crc32(kind + payload))
    rows = b''.join(b'\0' + b'\xff' * (4 * width) for _ in range(height))
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', width, height, 8, 6, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(rows, 9)) + chunk(b'IEND', b''))


def textures():
    # Content.mgcb builds every texture name from these: 16 x 16, the 1 x 1 white texture (drawn with a scale and
    # an origin in pixels) and the 32 x 32 mouse cursor. The second spelling of a name that differs only in case
    # uses a *_case copy: mgcb drops an entry whose source and output equal another's ignoring case.
    for name, size in [('white1', 1), ('white1_case', 1), ('white16', 16), ('white16_case', 16), ('white32', 32)]:
        put(name + '.png', png(size, size))


# ---------------------------------------------------------------- effects (MGFX version 10, profile 0 = OpenGL)
SCALAR, VECTOR, MATRIX, OBJECT = 0, 1, 2, 3
BOOL, INT, FLOAT, TEX2D, TEXCUBE = 1, 2, 3, 7, 9
SHAPES = {  # type name -> (class, type, rows, columns)
    'float': (SCALAR, FLOAT, 1, 1), 'int': (SCALAR, INT, 1, 1), 'bool': (SCALAR, BOOL, 1, 1),
    'float2': (VECTOR, FLOAT, 1, 2), 'float3': (VECTOR, FLOAT, 1, 3), 'float4': (VECTOR, FLOAT, 1, 4),
    'float4x4': (MATRIX, FLOAT, 4, 4), 'texture': (OBJECT, TEX2D, 0, 0), 'textureCUBE': (OBJECT, TEXCUBE, 0, 0),
}

# name -> (parameters [(name, type, array length or 0)], techniques, vertex shader, textures sampled by the pixel shader)
# Vertex shader: None = pixel shader only (drawn through SpriteBatch, whose vertex shader stays in place), else the
# matrix parameters the position goes through, in order. Texture parameters the pixel shader samples: ps_s0, ps_s1...
SPRITE = None
EFFECTS = {
    # Globals.LoadContent, ColorSelector.DrawDeferred: technique 0 horizontal, 1 vertical
    'ColorBar': ([('Alpha', 'float', 0), ('Texture', 'texture', 0)], ['Horizontal', 'Vertical'], SPRITE, ['Texture']),
    # Globals.LoadContent, UnderlinedButton
    'Gradient': ([('GradientColors', 'float4', 3), ('NumGradientColors', 'int', 0), ('Texture', 'texture', 0)],
                 ['Gradient'], SPRITE, ['Texture']),
    'TexturedGradient': ([('GradientColors', 'float4', 3), ('NumGradientColors', 'int', 0), ('Texture', 'texture', 0)],
                         ['TexturedGradient'], SPRITE, ['Texture']),
    # InversePostProcess: technique 0 inverts the colours, 1 passes them through
    'InversePP': ([('Texture', 'texture', 0)], ['Inverse', 'PassThrough'], SPRITE, ['Texture']),
    # ShockwavePostProcess
    'Shockwave': ([('StartDist', 'float', 0), ('LowerMiddleDist', 'float', 0), ('WaveDist', 'float', 0),
                   ('UpperMiddleDist', 'float', 0), ('EndDist', 'float', 0), ('WavePixelOrigin', 'float2', 0),
                   ('ScreenSize', 'float2', 0), ('TexelSize', 'float2', 0), ('DistortionPower', 'float', 0),
                   ('WaveColor', 'float4', 0), ('Texture', 'texture', 0)],
                  ['Shockwave', 'ShockwaveColored', 'ShockwaveViewDirection'], SPRITE, ['Texture']),
    # BloomManager (the Bloom sample's shaders: SAMPLE_COUNT 15)
    'BloomExtract': ([('BloomThreshold', 'float', 0), ('Texture', 'texture', 0)], ['BloomExtract'], SPRITE, ['Texture']),
    'GaussianBlur': ([('SampleOffsets', 'float2', 15), ('SampleWeights', 'float', 15), ('BlurAmount', 'float', 0),
                      ('Texture', 'texture', 0)], ['GaussianBlur'], SPRITE, ['Texture']),
    'BloomCombine': ([('BloomIntensity', 'float', 0), ('BaseIntensity', 'float', 0), ('BloomSaturation', 'float', 0),
                      ('BaseSaturation', 'float', 0), ('Texture', 'texture', 0), ('BaseTexture', 'texture', 0)],
                     ['BloomCombine'], SPRITE, ['Texture', 'BaseTexture']),
    # OscillOpt, WhipWidget: VertexPositionColorTexture triangle lists
    'Polygon': ([('world', 'float4x4', 0), ('view', 'float4x4', 0), ('projection', 'float4x4', 0),
                 ('sourceTexture', 'texture', 0)], ['Polygon'], ['world', 'view', 'projection'], ['sourceTexture']),
    # PointSpriteGrid: VertexPositionColor point list
    'PointSprite': ([('WVPMatrix', 'float4x4', 0), ('ParticleSize', 'float', 0), ('SpriteTexture', 'texture', 0)],
                    ['PointSprites'], ['WVPMatrix'], ['SpriteTexture']),
    # LineManager: VertexPositionColor quads; technique 0 or "Glow" (the RoundLine sample's names)
    'Line': ([('viewProj', 'float4x4', 0), ('lineColor', 'float4', 0), ('lineRadius', 'float', 0),
              ('blurThreshold', 'float', 0), ('time', 'float', 0)], ['Standard', 'Glow'], ['viewProj'], []),
    # VarianceShadowMappingEffect (looked up, never set)
    'VSM': ([('texShadow', 'texture', 0), ('DiffuseTexture', 'texture', 0), ('NormalMap', 'texture', 0),
             ('ShadowTextureSize', 'float2', 0), ('WorldView', 'float4x4', 0), ('WorldViewProj', 'float4x4', 0),
             ('CameraPos', 'float3', 0), ('AmbientLightColor', 'float4', 0), ('AmbientLightDirection', 'float3', 0),
             ('MaterialSpecularPower', 'float', 0), ('MaterialSpecularColor', 'float4', 0),
             ('MaterialDiffuseColor', 'float4', 0), ('MaterialEmissiveColor', 'float4', 0),
             ('LightViewProj', 'float4x4', 0), ('LightDiffuseColor', 'float4', 0),
             ('LightSpecularIntensity', 'float', 0), ('LightPosition', 'float3', 0), ('LightDirection', 'float3', 0),
             ('LightFOV', 'float', 0), ('LightLinNearFar', 'float2', 0), ('LightDistFalloff', 'float', 0),
             ('LightAngleFalloff', 'float', 0), ('LBRAmount', 'float', 0), ('VSMMinVariance', 'float', 0),
             ('EnvironmentMap', 'textureCUBE', 0), ('MaterialReflectivity', 'float', 0),
             ('LightProjectionTexture', 'texture', 0)],
            ['DepthHighQuality', 'NormalMappingHighQualityFirstPass', 'NormalMappingHighQuality',
             'PerPixelHighQualityFirstPass', 'PerPixelHighQuality', 'DepthMediumQuality',
             'NormalMappingMediumQualityFirstPass', 'NormalMappingMediumQuality', 'PerPixelMediumQualityFirstPass',
             'PerPixelMediumQuality', 'DepthLowQuality', 'PerPixelLowQualityFirstPass', 'PerPixelLowQuality'],
            ['WorldViewProj'], ['DiffuseTexture']),
}

# The first line names the effect: MonoGame shares one GL program between shaders of equal text, and reads the
# vertex attribute locations into the first effect's shader only.
GLSL_HEAD = '// %s\n#ifdef GL_ES\nprecision %s float;\nprecision mediump int;\n#endif\n\n'


def vertex_glsl(name, matrices):
    """Position through each matrix in turn (row vector times matrix; EffectParameter stores a matrix by columns),
    colour and texture coordinate passed on; the posFixup lines are those of MonoGame's own shaders."""
    lines = [GLSL_HEAD % (name, 'highp'), 'uniform vec4 vs_uniforms_vec4[%d];\n' % (4 * len(matrices)),
             'uniform vec4 posFixup;\nattribute vec4 vs_v0;\nattribute vec4 vs_v1;\nattribute vec4 vs_v2;\n',
             'varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n\nvoid main()\n{\n\tvec4 p = vs_v0;\n']
    for m in range(len(matrices)):
        c = ['vs_uniforms_vec4[%d]' % (4 * m + k) for k in range(4)]
        lines.append('\tp = vec4(dot(p, %s), dot(p, %s), dot(p, %s), dot(p, %s));\n' % tuple(c))
    lines.append('\tgl_Position = p;\n\tvFrontColor = vs_v1;\n\tvTexCoord0 = vs_v2;\n'
                 '\tgl_Position.y = gl_Position.y * posFixup.y;\n\tgl_Position.xy += posFixup.zw * gl_Position.ww;\n'
                 '\tgl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n}\n')
    return ''.join(lines)


def pixel_glsl(name, nsamplers):
    """Vertex colour times the first texture (varyings named as in MonoGame's SpriteEffect, so it links with it)."""
    decl = ''.join('uniform sampler2D ps_s%d;\n' % i for i in range(nsamplers))
    colour = 'texture2D(ps_s0, vTexCoord0.xy) * vFrontColor' if nsamplers else 'vFrontColor'
    return (GLSL_HEAD % (name, 'mediump') + decl + 'varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n\n'
            'void main()\n{\n\tgl_FragColor = %s;\n}\n' % colour)


def shader(is_vertex, glsl, samplers=(), cbuffers=()):
    b = bytes([1 if is_vertex else 0]) + i32(len(glsl)) + glsl.encode('ascii')
    b += bytes([len(samplers)])
    for slot, param in samplers:   # 2D sampler, texture slot = sampler slot, no sampler state
        b += bytes([0, slot, slot, 0]) + s7('ps_s%d' % slot) + bytes([param])
    b += bytes([len(cbuffers)]) + bytes(cbuffers)
    attributes = [('vs_v0', 0), ('vs_v1', 1), ('vs_v2', 2)] if is_vertex else []   # Position, Color, TextureCoordinate
    b += bytes([len(attributes)])
    for name, usage in attributes:
        b += s7(name) + bytes([usage, 0]) + struct.pack('<h', 0)
    return b


def parameter(name, kind, count):
    cls, typ, rows, cols = SHAPES[kind]

    def one(pname, elements):
        b = bytes([cls, typ]) + s7(pname) + s7('') + i32(0) + bytes([rows, cols])
        b += i32(len(elements)) + b''.join(elements) + i32(0)   # elements, then (no) struct members
        if not elements and typ in (BOOL, INT, FLOAT):
            identity = cls == MATRIX
            b += b''.join(struct.pack('<f', 1.0 if identity and k % 5 == 0 else 0.0) for k in range(rows * cols))
        return b
    return one(name, [one('', []) for _ in range(count)])


def effect(name, params, techniques, matrices, sampled):
    names = [p[0] for p in params]
    cbuffers = b''
    ncb = 0
    shaders = []
    if matrices is not None:
        entries = b''.join(i32(names.index(m)) + struct.pack('<H', 64 * k) for k, m in enumerate(matrices))
        cbuffers += s7('vs_uniforms_vec4') + struct.pack('<h', 64 * len(matrices)) + i32(len(matrices)) + entries
        ncb = 1
        shaders.append(shader(True, vertex_glsl(name, matrices), cbuffers=[0]))
    samplers = [(slot, names.index(t)) for slot, t in enumerate(sampled)]
    shaders.append(shader(False, pixel_glsl(name, len(sampled)), samplers=samplers))
    vs, ps = (0, 1) if matrices is not None else (-1, 0)
    body = i32(ncb) + cbuffers + i32(len(shaders)) + b''.join(shaders)
    body += i32(len(params)) + b''.join(parameter(*p) for p in params)
    body += i32(len(techniques))
    for t in techniques:   # one pass, no render states of its own
        body += s7(t) + i32(0) + i32(1) + s7('Pass1') + i32(0) + i32(vs) + i32(ps) + bytes([0, 0, 0])
    key = struct.unpack('<i', struct.pack('<I', zlib.crc32(name.encode())))[0]   # EffectCache key: one per effect
    mgfx = b'MGFX' + bytes([10, 0]) + i32(key) + body + b'MGFX'
    return xnb(['Microsoft.Xna.Framework.Content.EffectReader'], v7(1) + i32(len(mgfx)) + mgfx)


def effects():
    for name, spec in EFFECTS.items():
        put('Effects/%s.xnb' % name, effect(name, *spec))


# ---------------------------------------------------------------- XML data in XNBs of the engine's readers
def xml_data():
    readers = {'GUI Templates': 'LorlaRix.GUI.GUITemplateReader, ' + ENGINE,
               'Particle Systems': 'LorlaRix.Graphics.ParticleSystemReader, ' + ENGINE}
    for folder, reader in readers.items():
        for path in sorted(glob.glob(os.path.join(HERE, folder, '*.xml'))):
            with open(path, 'rb') as f:
                payload = f.read()
            name = os.path.splitext(os.path.basename(path))[0]
            put('%s/%s.xnb' % (folder, name), xnb([reader], v7(1) + payload))


def sprite_sheet():
    """SpriteSheet(ContentReader): ReadObject<Texture2D>, ReadObject<List<Rectangle>>, ReadObject<Dictionary<string,int>>."""
    readers = ['LorlaRix.Graphics.SpriteSheetReader, ' + ENGINE,
               'Microsoft.Xna.Framework.Content.Texture2DReader',
               'Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Rectangle, MonoGame.Framework]]',
               'Microsoft.Xna.Framework.Content.RectangleReader',
               'Microsoft.Xna.Framework.Content.DictionaryReader`2[[System.String, mscorlib],[System.Int32, mscorlib]]',
               'Microsoft.Xna.Framework.Content.StringReader',
               'Microsoft.Xna.Framework.Content.Int32Reader']
    size = 16
    texture = v7(2) + i32(0) + i32(size) + i32(size) + i32(1) + i32(4 * size * size) + b'\xff' * (4 * size * size)
    rectangles = v7(3) + i32(1) + i32(0) + i32(0) + i32(size) + i32(size)
    names = v7(5) + i32(1) + v7(6) + s7('Loading') + i32(0)
    put('HUD/Animated/Loading.xnb', xnb(readers, v7(1) + texture + rectangles + names))


def ogg_duration_ms(path):
    """Last granule position / sample rate of an Ogg Vorbis file."""
    with open(path, 'rb') as f:
        data = f.read()
    rate = struct.unpack_from('<I', data, data.index(b'\x01vorbis') + 12)[0]
    granule = struct.unpack_from('<q', data, data.rindex(b'OggS') + 6)[0]
    return int(round(granule * 1000.0 / rate))


def songs():
    readers = ['Microsoft.Xna.Framework.Media.SongReader, ' + GAME, 'Microsoft.Xna.Framework.Content.Int32Reader']
    for path in sorted(glob.glob(os.path.join(HERE, 'Music', '*.ogg'))):
        name = os.path.splitext(os.path.basename(path))[0]
        body = v7(1) + s7(name + '.ogg') + v7(2) + i32(ogg_duration_ms(path))
        put('Music/%s.xnb' % name, xnb(readers, body))


# ---------------------------------------------------------------- XACT
CATEGORIES = ['Global', 'Default', 'Music']
DEFAULT_CATEGORY = 1
CUES = [  # (name, looped): every cue Sounds.cs, GravityCore.cs, GravityWell.cs, PlayerWell.cs and HazardComet.cs play
    ('Accomplishment', False), ('Beep', False), ('BeepStart', False), ('Button_Click', False),
    ('Button_RollOver', False), ('CometMerge', False), ('GravityWellDie', False), ('GravityWellIdleLoop', True),
    ('GravityWellSpawn', False), ('HitByComet', False), ('HitByGravityWell', False), ('MassBlast', False),
    ('MassCharge', True), ('Merge', False), ('Multiplier', False), ('Pickup', False), ('PlayerDeath', False),
    ('SpeedBoost', False),
]
BANK = 'Gravity'
RATE = 22050
SILENCE = b'\0' * (RATE // 10 * 2)   # 0.1 s of 16-bit mono silence: the one wave every cue plays
ZERO_DB = 180                        # XACT volume byte for 0 dB


def xgs():
    names = b''.join(c.encode() + b'\0' for c in CATEGORIES)
    # per category: max instances (255 = no limit), fade in, fade out, fade/instance flags, parent, volume, visibility
    cats = b''.join(struct.pack('<BHHBHBB', 255, 0, 0, 0, 0xFFFF, ZERO_DB, 2) for _ in CATEGORIES)
    head = 77
    cats_at, names_at = head, head + len(cats)
    header = struct.pack('<4sHHHIIB', b'XGSF', 46, 42, 0, 0, 0, 1)
    header += struct.pack('<7H', len(CATEGORIES), 0, 0, 0, 0, 0, 0)   # categories, variables, -, -, RPCs, DSP presets, DSP params
    header += struct.pack('<11I', cats_at, names_at + len(names), 0, 0, 0, 0, names_at, names_at + len(names), 0, 0, 0)
    assert len(header) == head
    return header + cats + names


def xwb():
    header_len = 4 + 4 + 4 + 5 * 8
    bank_len = 4 + 4 + 64 + 4 + 4 + 4 + 4 + 8
    meta_at = header_len + bank_len
    data_at = (meta_at + 24 + 2047) // 2048 * 2048
    segments = [(header_len, bank_len), (meta_at, 24), (0, 0), (0, 0), (data_at, len(SILENCE))]
    out = struct.pack('<4sii', b'WBND', 46, 44) + b''.join(struct.pack('<ii', *s) for s in segments)
    out += struct.pack('<ii64siiiiQ', 0, 1, BANK.encode(), 24, 64, 2048, 0, 0)
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)   # PCM, 1 channel, rate, block align 2, 16 bit
    samples = len(SILENCE) // 2
    out += struct.pack('<IIIIII', samples << 4, fmt, 0, len(SILENCE), 0, 0)
    return out + b'\0' * (data_at - len(out)) + SILENCE


def xsb():
    head = 74
    bank_names_at = head
    sounds_at = bank_names_at + 64
    sounds = b''
    offsets = []
    for name, looped in CUES:
        at = sounds_at + len(sounds)
        offsets.append(at)
        if not looped:   # simple sound: the wave itself, played once
            sounds += struct.pack('<BHBhBHHB', 0, DEFAULT_CATEGORY, ZERO_DB, 0, 0, 12, 0, 0)
        else:            # complex sound: one clip whose PlayWave event loops for ever (loop count 255)
            clip_at = at + 19
            sounds += struct.pack('<BHBhBHB', 1, DEFAULT_CATEGORY, ZERO_DB, 0, 0, 36, 1)
            sounds += struct.pack('<BIHH', ZERO_DB, clip_at, 0, 0)
            sounds += struct.pack('<BIHBBHBBHH', 1, 1, 0, 0, 0, 0, 0, 255, 0, 0)
    cues_at = sounds_at + len(sounds)
    cues = b''.join(struct.pack('<BI', 0, o) for o in offsets)
    names_at = cues_at + len(cues)
    names = b''.join(n.encode() + b'\0' for n, _ in CUES)
    header = struct.pack('<4sHHHIIB', b'SDBK', 46, 43, 0, 0, 0, 1)
    header += struct.pack('<HHHHBHHH', len(CUES), 0, 0xFFFF, len(CUES), 1, len(CUES), len(names), 0)
    header += struct.pack('<10I', cues_at, 0, names_at, 0, 0, 0, bank_names_at, 0, 0, 0)
    assert len(header) == head
    return header + BANK.encode().ljust(64, b'\0') + sounds + cues + names


def sounds():
    put('Sounds/Gravity.xgs', xgs())
    put('Sounds/Gravity.xwb', xwb())
    put('Sounds/Gravity.xsb', xsb())


def main():
    textures()
    effects()
    xml_data()
    sprite_sheet()
    songs()
    sounds()
    return 0


if __name__ == '__main__':
    sys.exit(main())
