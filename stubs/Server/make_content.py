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
    # The rows that other parts ship in files of their own (e.g. grammar.sql), after the schema.
    for sql in sorted(f for f in os.listdir(content) if f.endswith(".sql") and f != "AI.sql"):
        c.executescript(open(os.path.join(content, sql), encoding="utf-8").read())

def blank_png():
    # A 1x1 white placeholder picture for art the project lacks.
    chunk = lambda t, d: struct.pack(">I", len(d)) + t + d + struct.pack(">I", zlib.crc32(t + d) & 0xffffffff)
    return b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", 1, 1, 8, 6, 0, 0, 0)) + \
        chunk(b"IDAT", zlib.compress(b"\x00\xff\xff\xff\xff")) + chunk(b"IEND", b"")

# books and word, and each book package (courseid_version_grade, lower case); the grammar folder is made below.
for name in sorted(d for d in os.listdir(content) if os.path.isdir(os.path.join(content, d)) and d != "grammar"):
    with zipfile.ZipFile(os.path.join(out, name + ".ab"), "w") as z:
        folder = os.path.join(content, name)
        for root, _, files in os.walk(folder):
            for f in sorted(files):
                path = os.path.join(root, f)
                z.write(path, os.path.relpath(path, folder))
        z.writestr("null.png", blank_png())

# The master word list as JSON, which the server's word translation answers from.
import json
with sqlite3.connect(db) as c:
    rows = c.execute("SELECT word, ipa, sense, sensetwo, sensethree FROM MasterWordList").fetchall()
with open(os.path.join(out, "MasterWordList.json"), "w", encoding="utf-8") as f:
    json.dump([{"word": w, "ipa": i, "senses": [s for s in (s1, s2, s3) if s]} for w, i, s1, s2, s3 in rows], f, ensure_ascii=False)

def placeholder_mp4(seconds):
    # A video placeholder: an MP4 holding only its movie header (ftyp and moov/mvhd), which gives its length.
    box = lambda t, d: struct.pack(">I", len(d) + 8) + t + d
    mvhd = struct.pack(">IIIII", 0, 0, 0, 1000, int(seconds * 1000)) + struct.pack(">I", 0x00010000) + b"\x01\x00" + \
        b"\x00" * 10 + struct.pack(">9I", 0x10000, 0, 0, 0, 0x10000, 0, 0, 0, 0x40000000) + b"\x00" * 24 + struct.pack(">I", 2)
    return box(b"ftyp", b"isom\x00\x00\x02\x00isommp41") + box(b"moov", box(b"mvhd", mvhd))

# The grammar course: its lists (grammar/books/*.json) go into the books bundle, and each folder of grammar/packages
# adds to the package <name>.ab (a grammar point's, e.g. pgm01.ab, or a book's for its explain lessons) the videos
# that its videos.txt names, "<clip>.mp4 <seconds>" a line (placeholders).
grammar = os.path.join(content, "grammar")
with zipfile.ZipFile(os.path.join(out, "books.ab"), "a") as z:
    for f in sorted(os.listdir(os.path.join(grammar, "books"))):
        z.write(os.path.join(grammar, "books", f), f)
books_made = [d for d in os.listdir(content) if os.path.isdir(os.path.join(content, d)) and d != "grammar"]
for name in sorted(os.listdir(os.path.join(grammar, "packages"))):
    # A book's package, made above from its folder (e.g. school_pep_3), gets the clips added; else it is made anew.
    with zipfile.ZipFile(os.path.join(out, name + ".ab"), "a" if name in books_made else "w") as z:
        for line in open(os.path.join(grammar, "packages", name, "videos.txt"), encoding="utf-8").read().split("\n"):
            if line.strip():
                clip, seconds = line.split()
                z.writestr(clip, placeholder_mp4(float(seconds)))
