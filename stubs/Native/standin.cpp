// Stand-in for the native speech-evaluation engines that src/AILayer calls by DllImport ("aienginecloud", the Chivox
// cloud engine; "ssoundcloud", the SingSound cloud engine) and for the Windows file and folder dialogs (Comdlg32's
// GetOpenFileName/GetSaveFileName, shell32's SHBrowseForFolder/SHGetPathFromIDList). The cloud services and Windows
// can't be had here. The engines answer through the caller's callback with a result in the format the app parses,
// its values computed from the request and the audio fed: the reference text is split into sentences, words and
// spelling-based phones, the audio is shared out over the words by their length, and each word scores by how much
// of its share held sound (silence scores low). The dialogs answer with the path that the setting
// STANDIN_DIALOG_PATH (files) or STANDIN_FOLDER_PATH (folders) names, and as cancelled where it is unset.
#include <cctype>
#include <cmath>
#include <cstdint>
#include <cstdlib>
#include <cstring>
#include <map>
#include <memory>
#include <string>
#include <vector>

#define EXPORT extern "C" __attribute__((visibility("default")))

namespace {

// A small JSON reader: enough to find the request's fields and copy the request back out as it came.
struct Json {
    enum Kind { Null, Bool, Number, String, Array, Object } kind = Null;
    std::string text;                                 // the string's value, or the number's text
    std::vector<std::pair<std::string, Json>> members; // object members, in order
    std::vector<Json> items;                          // array items
    std::string raw;                                  // the value as it stood in the input
    const Json* get(const std::string& key) const {
        for (auto& m : members) if (m.first == key) return &m.second;
        return nullptr;
    }
};

struct Reader {
    const std::string& s; size_t i = 0;
    explicit Reader(const std::string& src) : s(src) {}
    void ws() { while (i < s.size() && std::isspace((unsigned char)s[i])) i++; }
    std::string str() {
        std::string out; i++;
        while (i < s.size() && s[i] != '"') {
            if (s[i] == '\\' && i + 1 < s.size()) {
                char c = s[++i];
                if (c == 'n') out += '\n'; else if (c == 't') out += '\t'; else if (c == 'r') out += '\r';
                else if (c == 'u' && i + 4 < s.size()) {
                    unsigned cp = std::stoul(s.substr(i + 1, 4), nullptr, 16); i += 4;
                    if (cp < 0x80) out += (char)cp;
                    else if (cp < 0x800) { out += (char)(0xC0 | (cp >> 6)); out += (char)(0x80 | (cp & 0x3F)); }
                    else { out += (char)(0xE0 | (cp >> 12)); out += (char)(0x80 | ((cp >> 6) & 0x3F)); out += (char)(0x80 | (cp & 0x3F)); }
                } else out += c;
            } else out += s[i];
            i++;
        }
        i++;
        return out;
    }
    Json value() {
        ws(); Json v; size_t start = i;
        if (i >= s.size()) return v;
        char c = s[i];
        if (c == '{') {
            v.kind = Json::Object; i++; ws();
            while (i < s.size() && s[i] != '}') {
                ws(); std::string key = str(); ws(); i++; // ':'
                v.members.emplace_back(key, value()); ws();
                if (i < s.size() && s[i] == ',') i++;
                ws();
            }
            i++;
        } else if (c == '[') {
            v.kind = Json::Array; i++; ws();
            while (i < s.size() && s[i] != ']') { v.items.push_back(value()); ws(); if (i < s.size() && s[i] == ',') i++; ws(); }
            i++;
        } else if (c == '"') { v.kind = Json::String; v.text = str(); }
        else if (s.compare(i, 4, "true") == 0 || s.compare(i, 5, "false") == 0) { v.kind = Json::Bool; v.text = s[i] == 't' ? "true" : "false"; i += s[i] == 't' ? 4 : 5; }
        else if (s.compare(i, 4, "null") == 0) { i += 4; }
        else { v.kind = Json::Number; while (i < s.size() && (std::isdigit((unsigned char)s[i]) || std::strchr("+-.eE", s[i]))) v.text += s[i++]; }
        v.raw = s.substr(start, i - start);
        return v;
    }
};

std::string quote(const std::string& t) {
    std::string out = "\"";
    for (unsigned char c : t) {
        if (c == '"' || c == '\\') { out += '\\'; out += (char)c; }
        else if (c == '\n') out += "\\n";
        else if (c < 0x20) { char b[8]; std::snprintf(b, sizeof b, "\\u%04x", c); out += b; }
        else out += (char)c;
    }
    return out + "\"";
}

// The reference text of a request: a string, or an {"lm": ...} of a string or of {"text": ...} items.
std::string ref_text(const Json* request) {
    const Json* r = request ? request->get("refText") : nullptr;
    if (!r) return "";
    if (r->kind == Json::String) return r->text;
    if (const Json* lm = r->get("lm")) {
        if (lm->kind == Json::String) return lm->text;
        std::string all;
        for (auto& item : lm->items) {
            const Json* t = item.get("text");
            all += (all.empty() ? "" : " ") + (t ? t->text : item.text);
        }
        return all;
    }
    if (const Json* t = r->get("text")) return t->text;
    return "";
}

// The phones of a word, read from its spelling: one phone for each letter group.
std::vector<std::string> phones(const std::string& word) {
    static const char* table[][2] = {
        {"tch", "ch"}, {"th", "th"}, {"sh", "sh"}, {"ch", "ch"}, {"ng", "ng"}, {"ph", "f"}, {"ck", "k"}, {"wh", "w"},
        {"ee", "iy"}, {"ea", "iy"}, {"oo", "uw"}, {"ou", "aw"}, {"ow", "ow"}, {"ai", "ey"}, {"ay", "ey"}, {"oi", "oy"},
        {"oy", "oy"}, {"er", "er"}, {"ar", "aa"}, {"or", "ao"}, {"a", "ae"}, {"e", "eh"}, {"i", "ih"}, {"o", "oh"},
        {"u", "ah"}, {"y", "y"}, {"b", "b"}, {"c", "k"}, {"d", "d"}, {"f", "f"}, {"g", "g"}, {"h", "hh"}, {"j", "jh"},
        {"k", "k"}, {"l", "l"}, {"m", "m"}, {"n", "n"}, {"p", "p"}, {"q", "k"}, {"r", "r"}, {"s", "s"}, {"t", "t"},
        {"v", "v"}, {"w", "w"}, {"x", "k"}, {"z", "z"}};
    std::string w; for (char c : word) w += (char)std::tolower((unsigned char)c);
    std::vector<std::string> out;
    for (size_t i = 0; i < w.size();) {
        bool found = false;
        for (auto& e : table) {
            size_t n = std::strlen(e[0]);
            if (w.compare(i, n, e[0]) == 0) {
                if (out.empty() || out.back() != e[1]) out.push_back(e[1]);
                i += n; found = true; break;
            }
        }
        if (!found) i++;
    }
    return out;
}

// The share (0..1) of 10 ms frames in [from, to) whose loudness is that of speech.
double voiced(const std::vector<int16_t>& s, int rate, size_t from, size_t to) {
    size_t frame = rate / 100 > 0 ? rate / 100 : 1; int frames = 0, loud = 0;
    for (size_t f = from; f + frame <= to; f += frame) {
        double sum = 0;
        for (size_t i = f; i < f + frame; i++) { double x = s[i] / 32768.0; sum += x * x; }
        frames++;
        if (std::sqrt(sum / frame) > 0.02) loud++;
    }
    return frames ? (double)loud / frames : 0;
}

// A request with a list of answers to choose from ("lm" items): the answer whose length is nearest to what the
// sound fed could hold (about 12 letters a second of speech), counted from 1; 1 when nothing was heard.
int choose(const Json* lm, const std::vector<int16_t>& pcm, int rate, std::string& text) {
    double letters = voiced(pcm, rate, 0, pcm.size()) * pcm.size() / (rate > 0 ? rate : 16000) * 12;
    int best = 1; double bestGap = 1e18;
    for (size_t k = 0; k < lm->items.size(); k++) {
        const Json* t = lm->items[k].get("text");
        std::string option = t ? t->text : lm->items[k].text;
        double gap = std::fabs((double)option.size() - letters);
        if (gap < bestGap) { bestGap = gap; best = (int)k + 1; text = option; }
    }
    return best;
}

// ssound: SingSound's format, which gives a paragraph's fluency as a plain number.
std::string evaluate(const std::string& param, const std::vector<int16_t>& pcm, int rate, const std::string& id, bool ssound) {
    Reader reader(param);
    Json cfg = reader.value();
    const Json* request = cfg.get("request") ? cfg.get("request") : &cfg;
    const Json* core = request->get("coreType");
    std::string coreType = core ? core->text : "en.sent.score";
    std::string ref = ref_text(request);
    int index = 0;
    const Json* lm = request->get("lm");
    if (lm && lm->kind == Json::Array && !lm->items.empty()) index = choose(lm, pcm, rate, ref);

    // Sentences end at . ! ? ; (a list's sentences are parted by |) and words are runs of letters, digits and apostrophes.
    std::vector<std::string> sentences; std::string cur;
    for (size_t i = 0; i < ref.size(); i++) {
        if (ref[i] == '|') { if (!cur.empty()) sentences.push_back(cur); cur.clear(); continue; }
        cur += ref[i];
        if (std::strchr(".!?;", ref[i])) { sentences.push_back(cur); cur.clear(); }
    }
    if (!cur.empty()) sentences.push_back(cur);
    std::vector<std::vector<std::string>> words;
    size_t letters = 0;
    for (auto& st : sentences) {
        std::vector<std::string> ws; std::string w;
        for (char c : st + " ") {
            if (std::isalnum((unsigned char)c) || c == '\'') w += c;
            else if (!w.empty()) { ws.push_back(w); letters += w.size(); w.clear(); }
        }
        words.push_back(ws);
    }
    if (letters == 0) letters = 1;

    bool flat = coreType == "en.word.score" || coreType.compare(0, 7, "en.sent") == 0;
    std::string details; size_t pos = 0, done = 0; std::vector<int> scores;
    for (size_t k = 0; k < sentences.size(); k++) {
        std::string wordItems; std::vector<int> ss;
        for (auto& w : words[k]) {
            done += w.size();
            size_t end = (size_t)((unsigned long long)pcm.size() * done / letters);
            int score = (int)std::lround(100 * voiced(pcm, rate, pos, end));
            pos = end; ss.push_back(score); scores.push_back(score);
            std::string ph;
            for (auto& p : phones(w)) ph += (ph.empty() ? "" : ",") + std::string("{\"char\":") + quote(p) + ",\"score\":" + std::to_string(score) + "}";
            std::string item = "{\"char\":" + quote(w) + ",\"text\":" + quote(w) + ",\"score\":" + std::to_string(score) + ",\"phone\":[" + ph + "]}";
            wordItems += (wordItems.empty() ? "" : ",") + item;
        }
        int avg = 0; for (int x : ss) avg += x; avg = ss.empty() ? 0 : (int)std::lround((double)avg / ss.size());
        if (flat) { if (!wordItems.empty()) details += (details.empty() ? "" : ",") + wordItems; }
        else details += (details.empty() ? "" : ",") + std::string("{\"char\":") + quote(sentences[k]) + ",\"text\":" + quote(sentences[k]) + ",\"score\":" + std::to_string(avg) + ",\"snt_details\":[" + wordItems + "],\"words\":[" + wordItems + "]}";
    }
    int overall = 0, heard = 0;
    for (int x : scores) { overall += x; if (x >= 30) heard++; }
    overall = scores.empty() ? 0 : (int)std::lround((double)overall / scores.size());
    int integrity = scores.empty() ? 0 : (int)std::lround(100.0 * heard / scores.size());
    int fluency = (int)std::lround(100 * voiced(pcm, rate, 0, pcm.size()));
    std::string n = std::to_string(overall);
    return "{\"recordId\":" + quote(id) + ",\"refText\":" + quote(ref) + ",\"eof\":1,\"params\":{\"request\":" +
           (request->raw.empty() ? "{}" : request->raw) + "},\"result\":{\"overall\":" + n + ",\"pron\":" + n + ",\"accuracy\":" + n +
           ",\"integrity\":" + std::to_string(integrity) + ",\"fluency\":" +
           (ssound && coreType.compare(0, 7, "en.pred") == 0 ? std::to_string(fluency) : "{\"overall\":" + std::to_string(fluency) + "}") + ",\"rec\":" + quote(ref) +
           ",\"conf\":" + n + ",\"index\":" + std::to_string(index) + ",\"wavetime\":" + std::to_string(pcm.size() * 1000 / (rate > 0 ? rate : 16000)) + ",\"details\":[" + details + "]}}";
}

typedef int (*engine_callback)(void* usrdata, const char* id, int type, const void* message, int size);

struct Engine {
    std::string param;
    std::vector<unsigned char> audio;
    engine_callback callback = nullptr;
    void* usrdata = nullptr;
    std::string id;
    bool running = false;
};
int counter = 0;

// The 16-bit samples of what was fed: a WAV file's data chunk, or raw PCM.
std::vector<int16_t> samples(const std::vector<unsigned char>& a, int& rate) {
    rate = 16000; size_t off = 0, len = a.size();
    if (a.size() >= 12 && std::memcmp(a.data(), "RIFF", 4) == 0) {
        for (size_t p = 12; p + 8 <= a.size();) {
            uint32_t sz; std::memcpy(&sz, &a[p + 4], 4);
            if (std::memcmp(&a[p], "fmt ", 4) == 0 && p + 16 <= a.size()) std::memcpy(&rate, &a[p + 12], 4);
            if (std::memcmp(&a[p], "data", 4) == 0) { off = p + 8; len = std::min<size_t>(sz, a.size() - off); break; }
            p += 8 + sz;
        }
    }
    std::vector<int16_t> s(len / 2);
    if (!s.empty()) std::memcpy(s.data(), a.data() + off, s.size() * 2);
    return s;
}

void* engine_new() { return new Engine(); }
int engine_delete(void* e) { delete static_cast<Engine*>(e); return 0; }
int engine_start(void* p, const char* param, char* id, engine_callback cb, void* usrdata) {
    auto* e = static_cast<Engine*>(p);
    if (!e) return -1;
    e->param = param ? param : "{}"; e->audio.clear(); e->callback = cb; e->usrdata = usrdata; e->running = true;
    e->id = "standin" + std::to_string(++counter);
    if (id) std::snprintf(id, 64, "%s", e->id.c_str());
    return 0;
}
int engine_feed(void* p, const void* data, int size) {
    auto* e = static_cast<Engine*>(p);
    if (!e || !e->running) return -1;
    auto* b = static_cast<const unsigned char*>(data);
    if (size >= 4 && std::memcmp(b, "RIFF", 4) == 0 && !e->audio.empty()) e->audio.clear();
    e->audio.insert(e->audio.end(), b, b + size);
    return 0;
}
// Answers through the callback with the JSON result (type 1); Chivox's engine counts the terminating zero in the
// size, SingSound's does not.
int engine_stop(void* p, bool ssound) {
    auto* e = static_cast<Engine*>(p);
    if (!e || !e->running) return -1;
    e->running = false;
    int rate; auto pcm = samples(e->audio, rate);
    std::string result = evaluate(e->param, pcm, rate, e->id, ssound);
    if (e->callback) e->callback(e->usrdata, e->id.c_str(), 1, result.c_str(), (int)result.size() + (ssound ? 0 : 1));
    return 0;
}
int engine_cancel(void* p) { auto* e = static_cast<Engine*>(p); if (e) { e->running = false; e->audio.clear(); } return 0; }
int engine_opt(int opt, char* data, int size) {
    if (opt == 1 && data && size > 0) { std::snprintf(data, size, "standin-1.0"); return (int)std::strlen(data); }
    return 0;
}

const char* setting(const char* name) { const char* v = std::getenv(name); return v && *v ? v : nullptr; }
}  // namespace

EXPORT void* aiengine_new(const char* cfg) { return engine_new(); }
EXPORT int aiengine_delete(void* e) { return engine_delete(e); }
EXPORT int aiengine_start(void* e, const char* param, char* id, engine_callback cb, void* usrdata) { return engine_start(e, param, id, cb, usrdata); }
EXPORT int aiengine_feed(void* e, const void* data, int size) { return engine_feed(e, data, size); }
EXPORT int aiengine_stop(void* e) { return engine_stop(e, false); }
EXPORT int aiengine_cancel(void* e) { return engine_cancel(e); }
EXPORT int aiengine_opt(void* e, int opt, char* data, int size) { return engine_opt(opt, data, size); }
EXPORT int aiengine_get_device_id(char* device_id) { std::snprintf(device_id, 64, "standin-device"); return 0; }

EXPORT void* ssound_new(const char* cfg) { return engine_new(); }
EXPORT int ssound_delete(void* e) { return engine_delete(e); }
EXPORT int ssound_start(void* e, const char* param, char* id, engine_callback cb, void* usrdata) { return engine_start(e, param, id, cb, usrdata); }
EXPORT int ssound_feed(void* e, const void* data, int size) { return engine_feed(e, data, size); }
EXPORT int ssound_stop(void* e) { return engine_stop(e, true); }
EXPORT int ssound_cancel(void* e) { return engine_cancel(e); }
EXPORT int ssound_opt(void* e, int opt, char* data, int size) { return engine_opt(opt, data, size); }

// The OPENFILENAME that LocalDialog passes (sequential layout, strings as UTF-8 on this platform).
struct OpenFileName {
    int structSize; void* dlgOwner; void* instance; char* filter; char* customFilter; int maxCustFilter; int filterIndex;
    char* file; int maxFile; char* fileTitle; int maxFileTitle; char* initialDir; char* title; int flags;
    short fileOffset; short fileExtension; char* defExt; void* custData; void* hook; char* templateName;
    void* reservedPtr; int reservedInt; int flagsEx;
};

static int answer_file(OpenFileName* ofn) {
    const char* path = setting("STANDIN_DIALOG_PATH");
    if (!path || !ofn || !ofn->file || ofn->maxFile <= 0) return 0;
    std::snprintf(ofn->file, ofn->maxFile, "%s", path);
    const char* name = std::strrchr(path, '/');
    if (ofn->fileTitle && ofn->maxFileTitle > 0) std::snprintf(ofn->fileTitle, ofn->maxFileTitle, "%s", name ? name + 1 : path);
    return 1;
}
EXPORT int GetOpenFileName(OpenFileName* ofn) { return answer_file(ofn); }
EXPORT int GetSaveFileName(OpenFileName* ofn) { return answer_file(ofn); }

// The folder dialog gives the chosen folder as an item list: here, the path itself.
EXPORT void* SHBrowseForFolder(void* browseInfo) {
    const char* path = setting("STANDIN_FOLDER_PATH");
    return path ? strdup(path) : nullptr;
}
EXPORT int SHGetPathFromIDList(void* pidl, char* path) {
    if (!pidl || !path) return 0;
    std::snprintf(path, 2000, "%s", static_cast<const char*>(pidl));
    return 1;
}
