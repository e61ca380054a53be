# Makes the server stand-in's downloads from stubs/Server/content: AI.db from AI.sql, and each folder as a bundle
# of its name (books.ab, word.ab, a book's school_pep_3.ab: a zip file, the plain form that the AssetBundle stand-in
# reads). Run by the build: make_content.py <content> <out>.
import os, sqlite3, sys, zipfile, zlib, struct

content, out = sys.argv[1], sys.argv[2]
os.makedirs(out, exist_ok=True)
db = os.path.join(out, "AI.db")
if os.path.exists(db):
    os.remove(db)
with sqlite3.connect(db) as c:
    c.executescript(open(os.path.join(content, "AI.sql"), encoding="utf-8").read())

def blank_png():
    # A 1x1 white placeholder picture for art the project lacks.
    chunk = lambda t, d: struct.pack(">I", len(d)) + t + d + struct.pack(">I", zlib.crc32(t + d) & 0xffffffff)
    return b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", 1, 1, 8, 6, 0, 0, 0)) + \
        chunk(b"IDAT", zlib.compress(b"\x00\xff\xff\xff\xff")) + chunk(b"IEND", b"")

# books and word, and each book package (courseid_version_grade, lower case).
for name in sorted(d for d in os.listdir(content) if os.path.isdir(os.path.join(content, d)) and d != "packages"):
    with zipfile.ZipFile(os.path.join(out, name + ".ab"), "w") as z:
        folder = os.path.join(content, name)
        for root, _, files in os.walk(folder):
            for f in sorted(files):
                path = os.path.join(root, f)
                z.write(path, os.path.relpath(path, folder))
        z.writestr("null.png", blank_png())

def tone_wav(seconds, rate=16000):
    # A short 440 Hz tone as 16-bit mono WAV: the placeholder of a recorded sentence.
    import math
    n = int(rate * seconds)
    data = b"".join(struct.pack("<h", int(8000 * math.sin(2 * math.pi * 440 * i / rate))) for i in range(n))
    return b"RIFF" + struct.pack("<I", 36 + len(data)) + b"WAVEfmt " + struct.pack("<IHHIIHH", 16, 1, 1, rate, rate * 2, 2, 16) + \
        b"data" + struct.pack("<I", len(data)) + data

# Book packages (<courseid_version_grade>.ab, lowercase): each folder of packages/ with its files, a tone for each
# clip that its audio.txt names (name and seconds a line) and a blank picture for each name of its pictures.txt.
packages = os.path.join(content, "packages")
for name in sorted(os.listdir(packages)) if os.path.isdir(packages) else []:
    folder = os.path.join(packages, name)
    with zipfile.ZipFile(os.path.join(out, name + ".ab"), "w") as z:
        for f in sorted(os.listdir(folder)):
            path = os.path.join(folder, f)
            if f == "audio.txt":
                for line in open(path, encoding="utf-8").read().split("\n"):
                    if line.strip():
                        clip, seconds = line.split()
                        z.writestr(clip + ".wav", tone_wav(float(seconds)))
            elif f == "pictures.txt":
                for line in open(path, encoding="utf-8").read().split("\n"):
                    if line.strip():
                        z.writestr(line.strip() + ".png", blank_png())
            else:
                z.write(path, f)

# The master word list as JSON, which the server's word translation answers from.
import json
with sqlite3.connect(db) as c:
    rows = c.execute("SELECT word, ipa, sense, sensetwo, sensethree FROM MasterWordList").fetchall()
with open(os.path.join(out, "MasterWordList.json"), "w", encoding="utf-8") as f:
    json.dump([{"word": w, "ipa": i, "senses": [s for s in (s1, s2, s3) if s]} for w, i, s1, s2, s3 in rows], f, ensure_ascii=False)
