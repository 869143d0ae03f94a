#!/usr/bin/env python3
"""Writes a blank placeholder .xnb (MonoGame DesktopGL, LZ4-compressed) for every asset the game loads.

Usage: python3 tools/make_content.py   (writes Content/ beside tools/; needs oggenc from vorbis-tools,
libfreetype6 and fonts-dejavu-core). Files it did not write are left alone.
"""
import ctypes, os, re, struct, subprocess, zlib

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'Content')

# kind folder: name [WxH pixels | CxRf = a sprite sheet of C columns x R rows of 32px frames | N bones], ...
# Sizes are given only where the code relies on them (source rectangles, frame grids, height maps).
ASSETS = """
tex Textures: overlaySkull
tex Textures/BorderMenu: BattleModeBanner, BorderMaps 256x256, BorderMenuBackground, BorderTutorialImage, EnemySpawnBanner
tex Textures/Cutscenes: CS1 2560x1600, CS1B 2560x2400, CS1C 2560x1600, CutsceneBackground
tex Textures/Dead: DeathScreen, GameOverScreen, TipsScreen, TipsSheet 800x900
tex Textures/HUD: HUDImage 640x768
tex Textures/Intro: Loading 6x10f, LoadingBar, LoadingGizmo1 8x7f, LoadingGizmo2 4x4f, LoadingGizmo3 4x4f, LoadingGizmo4 9x4f
tex Textures/Intro: LogoBackground, LogoHeadBackground, MainMenuImage, ScanBarX, ScanBarY, SplashCover 8x6f
tex Textures/Intro: TitleScreenBackground, TitleTransitionMask, ZoomIntroBackground, ZoomIntroMap, ZoomRadarOverlay
tex Textures/Loading: LoadingBackground, LoadingImage, LoadingImageText, LoadingRoseImage
tex Textures/Menu: AreYouSure, AreYouSureBought, AreYouSureMask, CampaignModeBanner, Credits, HelpBanner
tex Textures/Menu: HighScoreScreen, HorizonBackground, Lock, MenuIntro, SignInNotification, Tutorial, UberCollage 2560x1600
tex Textures/MiniMap: HUDBackground, MiniMap, MiniMapBorder, MiniMapIcons 64x64, PlayerIcon, Radar
tex Textures/MiniMap: WeaponIcons 720x540, WeaponImages 750x450, WeaponSelectorBackground, WeaponSelectorSelector
tex Textures/MovieInstances: BoatExplosion 8x6f, BulletExplosion 5x4f, BulletExplosion2 5x4f, BulletExplosion3 5x2f
tex Textures/MovieInstances: BulletSplash 9x4f, BulletSplash2 9x4f, BulletSplash3 9x4f, DirtExplosion 9x4f, DirtExplosion2 9x4f
tex Textures/MovieInstances: DirtExplosion3 9x4f, StaticScreenQuick 6x5f, WaterExplosion 9x4f
tex Textures/Pause: FlareWarning, PauseBackground, PressToSkip, Selector, SelectorB, SelectorBack
tex Textures/Terrain: GrassClump, OceanReflection, PalmTree, grassNormal, newGrass, newSand, rock, sandTest, waterbump
tex Textures/Timbers: StrikeThrough, TimbersA, TimbersBackground, TimbersWeaponRing, TimbersWeaponSelectBackground
tex Textures/Transitions: BlackScreen, TimbersTransitionScreen, WhiteScreen
tex Textures/Tutorial: Backflip, Boost, Brake, Look, Roll, Throttle
map Textures/Levels: ClearTerrain 512x512, Level1World 512x512, Level2Terrain 512x512
cube Textures: SpaceSphere1
cube Textures/Terrain: FoggySky, SunnySky
sfx Sounds: Engine
sfx Sounds/Cutscenes: CS1AA1, CS1AA2, CS1AC1, CS1AC2, CS1BB1, CS1BC1, CS1BC2, CS1BD1, CS1BE1, CS1BF1, CS1BF2, CS1BF3
sfx Sounds/Cutscenes: CS1CA1, CS1CA2, CS1CB1, TimbersGunFire
sfx Sounds/Engines: EnemyBoatEngine, EngineItle, EngineStart
sfx Sounds/Jenna: FogLevel, JennaBoost, JennaBrake, JennaFlip, JennaLook, JennaRoll, JennaScream, JennaThrottle
sfx Sounds/Quests: Bartender1, Bartender2, FisherWoman1, FisherWoman2, Pirate1, Pirate2, Snoody1, Snoody2
sfx Sounds/Quests: Southern1, Southern2, Timbers6
sfx Sounds/Situational: BarrelRoll, FrigateExplode, GetMoney, GruntExplode, HealthRecharging, HitLand, HitotherBoat
sfx Sounds/Situational: LowHealthAlarm, MenuClick, MenuSelect, PickUpRum, PlayerDead, QuestActivated, QuestComplete
sfx Sounds/Situational: RadioStatic, TimbersBuy
sfx Sounds/Songs: AttackMusic, TorinoXAttack
sfx Sounds/Weapon: 3Burst, Adaminator, BFCFire, EnemyCannon, ExplosionSound, Fire3Missile, FireMissile, Flamethrower
sfx Sounds/Weapon: MachineGun, Mine, MissileTorpedoExplosion, Mortar, Shotgun, Torpedo
song Sounds/Songs: BackgroundNoise, Emriff, Explore Theme, Main Theme, PirateLands, RickTimbersSong, StormBackground
model .: BSM-MG
model Models: skybox
model Models/Boats/Background: BlueSailBoat, e33grn
model Models/Boats/Pirate: Boss1, KamikazeGrunt, p37, p88, s108, s120, s120D, s140, s140Cannon, s140D
model Models/Boats/Story: BSR, EngineC, EngineCC, HeroBoatJ
model Models/Story: Flag, RumBottle
model Models/Turret: CannonTurret, MissileTurret
model Models/Weapons: 3BurstFire, AdomOnOn, BFGShot, BSM-BFCB, BSM-CB, BSM-FB, BSM-GLB, BSM-MLOn, BSM-MLOnWMissile
model Models/Weapons: BSM-SB, CannonFire, CannonTracer, MGOn 3 bones, MGShell, MachineGunTracer, Missile3xOn
model Models/Weapons: Missile3xOnMissiles, MissileCase, MissileModel, MissileonHeroBoat, SeaMineModel, ShotFire, TorpedoOn
imodel Models/Terrain: TR1, TR2
imodel Models/Houses: ArabPalm, House01, House02, House03, House04, House05, House06, House07, House08, House09
imodel Models/Houses: House10, House11, House12, House13, House14, House15, House16, House17, House18, House19
imodel Models/Houses: House20, House21, House22, House23, House24, House25, House26
font .: MainFont
"""

# effect: (techniques, parameters as name:type) -- every technique the code picks and parameter it sets
EFFECTS = {
    'Shaders/Series4Effects': ('PerlinNoise SkyDome Water',
        'xTexture:tex xOvercast:f xTime:f xWorld:m xView:m xProjection:m xWaterBumpMap:tex xWaveLength:f '
        'xWaveHeight:f xWindForce:f xWindDirection:v3 dullcolor:v4 FogDistance:f xReflectionView:m xCamPos:v3 '
        'xReflectionMap:tex xRefractionMap:tex'),
    'Shaders/bbEffect': ('CylBillboard', 'xWorld:m xView:m xProjection:m xCamPos:v3 xAllowedRotDir:v3 '
        'xFogDistance:f xBillboardTexture:tex'),
    'Shaders/Terrain': ('Terrain', 'World:m View:m Projection:m'),
    'Shaders/skybox': ('Skybox', 'SkyBoxTexture:cube World:m View:m Projection:m'),
    'Shaders/FBXEffect': ('FBX', ''),
    'Textures/particle': ('Particles', ''),
}
# (class, type, rows, columns) of MonoGame's EffectParameter
PARAM = {'b': (0, 1, 1, 1), 'i': (0, 2, 1, 1), 'f': (0, 3, 1, 1), 'v2': (1, 3, 1, 2), 'v3': (1, 3, 1, 3),
         'v4': (1, 3, 1, 4), 'm': (2, 3, 4, 4), 'tex': (3, 7, 0, 0), 'cube': (3, 9, 0, 0)}

TEX_COLOR, MAP_COLOR, SKY_COLOR = bytes((48, 48, 48, 128)), bytes((0, 0, 0, 255)), bytes((90, 140, 200, 255))


def i32(*v): return struct.pack('<%di' % len(v), *v)
def f32(*v): return struct.pack('<%df' % len(v), *v)


def s7(n):
    out = bytearray()
    while n >= 0x80:
        out.append(n & 0x7F | 0x80)
        n >>= 7
    return bytes(out + bytes([n]))


def xstr(s):
    b = s.encode()
    return s7(len(b)) + b


def reader(name, arg=None):
    generic = '`1[[%s]]' % arg if arg else ''
    return 'Microsoft.Xna.Framework.Content.%sReader%s, Microsoft.Xna.Framework.Graphics' % (name, generic)


def lz4(d):
    """LZ4 block stream: literals, plus matches 4 bytes back (runs of one pixel/sample value)."""
    out, start, i, n = bytearray(), 0, 4, len(d)

    def ext(v):
        while v >= 255:
            out.append(255)
            v -= 255
        out.append(v)

    def seq(end, mlen):
        lits = d[start:end]
        out.append(min(len(lits), 15) << 4 | min(max(mlen - 4, 0), 15))
        if len(lits) >= 15: ext(len(lits) - 15)
        out.extend(lits)
        if mlen:
            out.extend(b'\x04\x00')
            if mlen - 4 >= 15: ext(mlen - 19)

    while i < n:
        j = i
        while j + 4096 <= n and d[j:j + 4096] == d[j - 4:j + 4092]: j += 4096
        while j < n and d[j] == d[j - 4]: j += 1
        if j - i >= 8:
            seq(i, j - i)
            start = i = j
        else:
            i += 1
    seq(n, 0)
    return bytes(out)


def save(path, data):
    path = os.path.join(ROOT, path)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)


def write(name, readers, body, shared=0):
    data = s7(len(readers)) + b''.join(xstr(r) + i32(0) for r in readers) + s7(shared) + body
    packed = lz4(data)
    save(name + '.xnb', b'XNBd\x05\x40' + i32(len(packed) + 14, len(data)) + packed)


def texture(w, h, color):
    return i32(0, w, h, 1, w * h * 4) + color * (w * h)


def box():
    """A 1-unit box, 24 position+normal vertices (stride 24) and 36 16-bit indices."""
    verts, idx = b'', b''
    for axis in range(3):
        for sign in (1, -1):
            n = [0, 0, 0]
            n[axis] = sign
            u, v = [0, 0, 0], [0, 0, 0]
            u[(axis + 1) % 3], v[(axis + 2) % 3] = 0.5, 0.5
            base = len(verts) // 24
            for a, b in ((-1, -1), (1, -1), (1, 1), (-1, 1)):
                verts += f32(*[n[k] * 0.5 + a * u[k] + b * v[k] for k in range(3)], *n)
            quad = (0, 2, 1, 0, 3, 2) if sign > 0 else (0, 1, 2, 0, 2, 3)
            idx += struct.pack('<6H', *[base + q for q in quad])
    vb = s7(2) + i32(24, 2, 0, 2, 0, 0, 12, 2, 3, 0) + struct.pack('<I', 24) + verts
    return vb, s7(4) + b'\x01' + i32(len(idx)) + idx


def model(bones):
    """The box on the last of a chain of bones (the game turns bones by index)."""
    vb, ib = box()
    body = s7(1) + struct.pack('<I', bones) + (s7(0) + f32(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1)) * bones
    body += b''.join(bytes([b]) + (i32(1) + bytes([b + 2]) if b + 1 < bones else i32(0)) for b in range(bones))
    mesh = i32(1) + s7(0) + bytes([bones]) + f32(0, 0, 0, 0.87) + s7(0) + i32(1) + i32(0, 24, 0, 12) + s7(0) + s7(1) + s7(2) + s7(3)
    effect = s7(5) + s7(0) + f32(0.8, 0.8, 0.8, 0, 0, 0, 0, 0, 0, 16, 1) + b'\x00'
    body += mesh + b'\x01' + s7(0) + vb + ib + effect
    return [reader('Model'), reader('VertexBuffer'), reader('VertexDeclaration'), reader('IndexBuffer'),
            reader('BasicEffect')], body


def effect(techniques, params):
    glsl = [(1, 'void main() { gl_Position = vec4(0.0); }'), (0, 'void main() { gl_FragColor = vec4(0.0); }')]
    shaders = b''.join(bytes([vs]) + i32(len(src)) + src.encode() + b'\x00\x00\x00' for vs, src in glsl)
    body = i32(0, len(glsl)) + shaders + i32(len(params.split()))
    for p in params.split():
        name, kind = p.split(':')
        cls, typ, rows, cols = PARAM[kind]
        body += bytes([cls, typ]) + xstr(name) + xstr('') + i32(0) + bytes([rows, cols]) + i32(0, 0)
        body += f32(*[0] * (rows * cols)) if typ < 4 else b''
    body += i32(len(techniques.split()))
    for t in techniques.split():
        body += xstr(t) + i32(0, 1) + xstr('P0') + i32(0, 0, 1) + b'\x00\x00\x00'
    body += b'MGFX'
    code = b'MGFX\x0a\x00' + i32(zlib.crc32(body) & 0x7FFFFFFF) + body
    return [reader('Effect')], s7(1) + i32(len(code)) + code


def font(px=18, first=32, last=126):
    """Printable ASCII rasterized from DejaVu Sans with FreeType (struct offsets for 64-bit Linux)."""
    ft = ctypes.CDLL('libfreetype.so.6')
    lib, face = ctypes.c_void_p(), ctypes.c_void_p()
    ft.FT_Init_FreeType(ctypes.byref(lib))
    ft.FT_New_Face(lib, b'/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf', 0, ctypes.byref(face))
    ft.FT_Set_Pixel_Sizes(face, 0, px)
    size = ctypes.c_void_p.from_address(face.value + 160).value
    ascent, _, height = (v >> 6 for v in struct.unpack_from('<3q', ctypes.string_at(size + 48, 24)))
    W, x, y, glyphs = 256, 1, 1, []
    for c in range(first, last + 1):
        ft.FT_Load_Char(face, c, 4)
        g = ctypes.string_at(ctypes.c_void_p.from_address(face.value + 152).value, 200)
        rows, width, pitch = struct.unpack_from('<IIi', g, 152)
        left, top = struct.unpack_from('<ii', g, 192)
        bits = ctypes.string_at(struct.unpack_from('<Q', g, 168)[0], rows * pitch) if rows else b''
        if x + width + 1 > W: x, y = 1, y + height + 1
        glyphs.append((chr(c), x, y, width, rows, pitch, bits, left, top, struct.unpack_from('<q', g, 128)[0] >> 6))
        x += width + 1
    H = y + height + 1
    pixels = bytearray(W * H * 4)
    for _, gx, gy, w, h, pitch, bits, *_ in glyphs:
        for r in range(h):
            for col in range(w):
                o = ((gy + r) * W + gx + col) * 4
                pixels[o:o + 4] = bytes([bits[r * pitch + col]]) * 4
    n = len(glyphs)
    body = s7(1) + s7(2) + i32(0, W, H, 1, len(pixels)) + pixels + s7(3) + i32(n)
    body += b''.join(i32(gx, gy, w, h) for _, gx, gy, w, h, *_ in glyphs) + s7(3) + i32(n)
    body += b''.join(i32(0, ascent - top, w, height) for _, _, _, w, _, _, _, _, top, _ in glyphs)
    body += s7(5) + i32(n) + ''.join(g[0] for g in glyphs).encode() + i32(height) + f32(0) + s7(7) + i32(n)
    body += b''.join(f32(left, w, adv - left - w) for _, _, _, w, _, _, _, left, _, adv in glyphs) + b'\x01?'
    return [reader('SpriteFont'), reader('Texture2D'), reader('List', 'Microsoft.Xna.Framework.Rectangle, Microsoft.Xna.Framework'),
            reader('Rectangle'), reader('List', 'System.Char, mscorlib'), reader('Char'),
            reader('List', 'Microsoft.Xna.Framework.Vector3, Microsoft.Xna.Framework'), reader('Vector3')], body


def main():
    rate, samples = 22050, 2205
    silence = subprocess.run(['oggenc', '-Q', '-s', '1', '-r', '-B', '16', '-C', '1', '-R', str(rate), '-o', '-', '-'],
                             input=bytes(2 * rate), capture_output=True, check=True).stdout
    count = {}
    for line in ASSETS.strip().splitlines():
        kind, rest = line.split(None, 1)
        folder, names = rest.split(':', 1)
        for item in names.split(','):
            m = re.fullmatch(r'(.*?)(?:\s+(\d+)x(\d+)(f?)|\s+(\d+) bones)?', item.strip())
            name = os.path.normpath(os.path.join(folder, m[1]))
            w, h = (int(m[2]) * (32 if m[4] else 1), int(m[3]) * (32 if m[4] else 1)) if m[2] else (4, 4)
            count[kind] = count.get(kind, 0) + 1
            if kind in ('tex', 'map'):
                write(name, [reader('Texture2D')], s7(1) + texture(w, h, MAP_COLOR if kind == 'map' else TEX_COLOR))
            elif kind == 'cube':
                write(name, [reader('TextureCube')], s7(1) + i32(0, w, 1) + (i32(w * w * 4) + SKY_COLOR * (w * w)) * 6)
            elif kind == 'sfx':
                fmt = struct.pack('<hhiihhh', 1, 1, rate, rate * 2, 2, 16, 0)
                write(name, [reader('SoundEffect')], s7(1) + i32(len(fmt)) + fmt + i32(samples * 2) + bytes(samples * 2) + i32(0, samples, 100))
            elif kind == 'song':
                save(name + '.ogg', silence)
                data = s7(1) + xstr(os.path.basename(name) + '.ogg') + s7(2) + i32(1000)
                write(name, [reader('Song'), reader('Int32')], data)
            elif kind == 'model':
                readers, body = model(int(m[5] or 1))
                write(name, readers, body, shared=3)
            elif kind == 'imodel':
                vb, ib = box()
                write(name, ['NashRevenge.InstancedModelReader, NashRevenge', reader('VertexBuffer'),
                             reader('VertexDeclaration'), reader('IndexBuffer')], s7(1) + vb + ib)
            elif kind == 'font':
                write(name, *font())
    for name, (techniques, params) in EFFECTS.items():
        write(name, *effect(techniques, params))
    count['effect'] = len(EFFECTS)
    print(' '.join('%s %d' % kv for kv in sorted(count.items())))


if __name__ == '__main__':
    main()
