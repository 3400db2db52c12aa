/* Stand-in for the Windows kernel32 GetPrivateProfileString (ini file reading) on Linux/Mono:
 * Installer.Helpers calls it through DllImport("kernel32"); Mono finds this library as libkernel32.so.
 * Build: gcc -shared -fPIC -O2 -o libkernel32.so kernel32.c */
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <stdint.h>

typedef uint16_t wchar16;

static void narrow(const wchar16 *w, char *out, size_t n) { /* UTF-16 -> UTF-8 */
    size_t o = 0;
    for (; w && *w && o + 4 < n; w++) {
        uint32_t c = *w;
        if (c >= 0xD800 && c < 0xDC00 && w[1] >= 0xDC00 && w[1] < 0xE000) { c = 0x10000 + ((c - 0xD800) << 10) + (w[1] - 0xDC00); w++; }
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | (c >> 6); out[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[o++] = 0xE0 | (c >> 12); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xF0 | (c >> 18); out[o++] = 0x80 | ((c >> 12) & 0x3F); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
}

static char *trim(char *s) {
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Copies UTF-8 text into the UTF-16 buffer, cut to size-1 characters; returns the count copied. */
static uint32_t widen(const char *s, wchar16 *out, uint32_t size) {
    uint32_t o = 0;
    const unsigned char *p = (const unsigned char *)s;
    if (!out || size == 0) return 0;
    while (*p && o + 1 < size) {
        uint32_t c = *p++;
        if (c >= 0xF0) { c = ((c & 7) << 18) | ((p[0] & 0x3F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F); p += 3; }
        else if (c >= 0xE0) { c = ((c & 15) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0) { c = ((c & 31) << 6) | (p[0] & 0x3F); p += 1; }
        if (c >= 0x10000) { if (o + 2 >= size) break; c -= 0x10000; out[o++] = 0xD800 + (c >> 10); out[o++] = 0xDC00 + (c & 0x3FF); }
        else out[o++] = (wchar16)c;
    }
    out[o] = 0;
    return o;
}

uint32_t GetPrivateProfileStringW(const wchar16 *section, const wchar16 *key, const wchar16 *def,
                                  wchar16 *ret, uint32_t size, const wchar16 *file) {
    char sec[512], k[512], d[1024], path[4096], line[4096];
    int in = 0;
    FILE *f;
    narrow(section, sec, sizeof sec); narrow(key, k, sizeof k); narrow(def, d, sizeof d); narrow(file, path, sizeof path);
    if ((f = fopen(path, "r")) != NULL) {
        while (fgets(line, sizeof line, f)) {
            char *l = trim(line), *eq;
            if (*l == '[') {
                char *end = strchr(l, ']');
                if (end) *end = 0;
                in = strcasecmp(trim(l + 1), sec) == 0;
            } else if (in && *l != ';' && (eq = strchr(l, '=')) != NULL) {
                *eq = 0;
                if (strcasecmp(trim(l), k) == 0) {
                    char *v = trim(eq + 1);
                    size_t n = strlen(v);
                    if (n >= 2 && (v[0] == '"' || v[0] == '\'') && v[n - 1] == v[0]) { v[n - 1] = 0; v++; }
                    fclose(f);
                    return widen(v, ret, size);
                }
            }
        }
        fclose(f);
    }
    return widen(trim(d), ret, size);
}

uint32_t GetPrivateProfileString(const wchar16 *section, const wchar16 *key, const wchar16 *def,
                                 wchar16 *ret, uint32_t size, const wchar16 *file) {
    return GetPrivateProfileStringW(section, key, def, ret, size, file);
}
