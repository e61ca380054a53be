# Makes the server stand-in's downloads from stubs/Server/content: AI.db from AI.sql, and each folder as a bundle
# of its name (books.ab, word.ab, a book's school_pep_3.ab: a zip file, the plain form that the AssetBundle stand-in
# reads); the word bundle gets a short tone per word of the master list that its folder lacks, and each book of books/
# (<courseid_version_grade>.json) a package <courseid_version_grade>.ab holding, beside its folder's files, a blank
# picture per word and a tone per dialogue line and passage sentence its units name (clips named as the app asks for
# them: the id of the first line or sentence, its last two digits counting on); a folder of packages/ gives its
# package's clips their lengths (audio.txt) and more pictures (pictures.txt). Run by the build:
# make_content.py <content> <out>. The other files of books/ (the course list, the words sorted by IPA symbol) go into
# books.ab only.
import json, math, os, re, sqlite3, sys, zipfile, zlib, struct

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
def tone(seconds=0.3, rate=16000):
    # A short 440 Hz tone as 16-bit mono WAV, for audio the project lacks.
    n = int(seconds * rate)
    pcm = b"".join(struct.pack("<h", int(8000 * math.sin(2 * math.pi * 440 * i / rate))) for i in range(n))
    return b"RIFF" + struct.pack("<I", 36 + len(pcm)) + b"WAVEfmt " + struct.pack("<IHHIIHH", 16, 1, 1, rate, rate * 2, 2, 16) + \
        b"data" + struct.pack("<I", len(pcm)) + pcm

def numbered(first, count):
    # The ids of a dialogue's lines or a passage's sentences: the first id, then its last two digits counting on.
    head, start = first[:-2], int(first[-2:])
    return [first] + ["%s%02d" % (head, start + i) for i in range(1, count)]

with sqlite3.connect(db) as c:
    words = [r[0] for r in c.execute("SELECT word FROM MasterWordList")]
    dialogues = {r[0]: len(r[1].split("|")) for r in c.execute("SELECT id, lines FROM MasterDialogueList")}
    paragraphs = {r[0]: len(r[1].split("|")) for r in c.execute("SELECT id, sentences FROM MasterParagraphList")}

made = {"word": {word + ".wav": tone for word in words}}
books = os.path.join(content, "books")
for f in sorted(os.listdir(books)):
    if not re.match(r"^[A-Z0-9]+_[A-Z0-9]+_\d+\.json$", f):
        continue
    book = json.load(open(os.path.join(books, f), encoding="utf-8"))
    package = made.setdefault(f[:-5].lower(), {})
    for unit in book["units"]:
        for word in unit.get("words") or []:
            package[word + ".png"] = blank_png
        for ids, counts in ((unit.get("dialogueids") or [], dialogues), (unit.get("paragraphids") or [], paragraphs)):
            for first in ids:
                for clip in numbered(first, counts[first]):
                    package[clip + ".wav"] = tone

# Book packages that content/packages/<courseid_version_grade> gives in full: a tone of its length for each clip its
# audio.txt names (name and seconds a line; these replace the short tones made above) and a blank picture for each
# name of its pictures.txt.
packages = os.path.join(content, "packages")
for name in sorted(os.listdir(packages)) if os.path.isdir(packages) else []:
    package = made.setdefault(name, {})
    for f in ("audio.txt", "pictures.txt"):
        path = os.path.join(packages, name, f)
        for line in open(path, encoding="utf-8").read().split("\n") if os.path.exists(path) else []:
            if line.strip() and f == "audio.txt":
                clip, seconds = line.split()
                package[clip + ".wav"] = lambda seconds=float(seconds): tone(seconds)
            elif line.strip():
                package[line.strip() + ".png"] = blank_png

folders = [d for d in os.listdir(content) if os.path.isdir(os.path.join(content, d)) and d not in ("grammar", "packages")]
for name in sorted(set(folders) | set(made)):
    with zipfile.ZipFile(os.path.join(out, name + ".ab"), "w") as z:
        folder = os.path.join(content, name)
        for root, _, files in os.walk(folder):
            for f in sorted(files):
                path = os.path.join(root, f)
                z.write(path, os.path.relpath(path, folder))
        z.writestr("null.png", blank_png())
        for entry, make in sorted(made.get(name, {}).items()):
            if entry not in z.namelist():
                z.writestr(entry, make())

# The master word list as JSON, which the server's word translation answers from.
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
books_made = set(folders) | set(made)
for name in sorted(os.listdir(os.path.join(grammar, "packages"))):
    # A book's package, made above from its folder (e.g. school_pep_3), gets the clips added; else it is made anew.
    with zipfile.ZipFile(os.path.join(out, name + ".ab"), "a" if name in books_made else "w") as z:
        for line in open(os.path.join(grammar, "packages", name, "videos.txt"), encoding="utf-8").read().split("\n"):
            if line.strip():
                clip, seconds = line.split()
                z.writestr(clip, placeholder_mp4(float(seconds)))
