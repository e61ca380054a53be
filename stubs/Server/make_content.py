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
for name in sorted(d for d in os.listdir(content) if os.path.isdir(os.path.join(content, d))):
    with zipfile.ZipFile(os.path.join(out, name + ".ab"), "w") as z:
        folder = os.path.join(content, name)
        for root, _, files in os.walk(folder):
            for f in sorted(files):
                path = os.path.join(root, f)
                z.write(path, os.path.relpath(path, folder))
        z.writestr("null.png", blank_png())
