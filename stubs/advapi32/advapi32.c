/* Stand-in for the Windows advapi32 credential store (CredReadW/CredWriteW/CredFree) on Linux/Mono:
 * Dorrilia.Authentication's CredentialManager calls them through DllImport("advapi32.dll"); Mono finds this as libadvapi32.so.
 * Credentials are kept one a line ("type<TAB>target<TAB>user<TAB>hex blob", UTF-8) in
 * $XDG_DATA_HOME (or $HOME/.local/share)/Dorrilia/credentials, mode 0600 (plain text, not encrypted as on Windows).
 * Build: gcc -shared -fPIC -O2 -o libadvapi32.so advapi32.c */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <sys/stat.h>

typedef uint16_t wchar16;
typedef struct { uint32_t Flags, Type; wchar16 *TargetName, *Comment; uint32_t LastLow, LastHigh, CredentialBlobSize;
    uint8_t *CredentialBlob; uint32_t Persist, AttributeCount; void *Attributes; wchar16 *TargetAlias, *UserName; } CREDENTIALW;

static void narrow(const wchar16 *w, char *out, size_t n) { /* UTF-16 -> UTF-8 (BMP), tabs/newlines dropped */
    size_t o = 0;
    for (; w && *w && o + 4 < n; w++) {
        uint32_t c = *w;
        if (c == '\t' || c == '\n' || c == '\r') continue;
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | (c >> 6); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xE0 | (c >> 12); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
}

static wchar16 *widen(const char *s, wchar16 *out) { /* UTF-8 -> UTF-16 (BMP); returns the end */
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        uint32_t c = *p++;
        if (c >= 0xE0) { c = ((c & 15) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0) { c = ((c & 31) << 6) | (p[0] & 0x3F); p += 1; }
        *out++ = (wchar16)c;
    }
    *out++ = 0;
    return out;
}

static void store_path(char *path, size_t n, int make) {
    const char *x = getenv("XDG_DATA_HOME"), *h = getenv("HOME");
    if (x && *x) snprintf(path, n, "%s/Dorrilia", x); else snprintf(path, n, "%s/.local/share/Dorrilia", h ? h : "/tmp");
    if (make) { char *p; for (p = path + 1; *p; p++) if (*p == '/') { *p = 0; mkdir(path, 0700); *p = '/'; } mkdir(path, 0700); }
    strncat(path, "/credentials", n - strlen(path) - 1);
}

/* True when the line (cut up in place) is the credential of type+target; points user and hex blob into it. */
static int match(char *line, uint32_t type, const char *target, char **user, char **hex) {
    char *t = strchr(line, '\t'), *u, *b;
    if (!t || !(u = strchr(t + 1, '\t')) || !(b = strchr(u + 1, '\t'))) return 0;
    *t = *u = *b = 0;
    b[1 + strcspn(b + 1, "\n")] = 0;
    *user = u + 1; *hex = b + 1;
    return (uint32_t)strtoul(line, NULL, 10) == type && strcmp(t + 1, target) == 0;
}

int CredReadW(const wchar16 *target, uint32_t type, uint32_t flags, CREDENTIALW **credential) {
    char path[4096], tgt[2048], line[16384], *user, *hex;
    FILE *f;
    int found;
    (void)flags;
    narrow(target, tgt, sizeof tgt);
    store_path(path, sizeof path, 0);
    if (!(f = fopen(path, "r"))) return 0;
    found = 0;
    while (!found && fgets(line, sizeof line, f)) found = match(line, type, tgt, &user, &hex);
    fclose(f);
    if (!found) return 0;
    {
        size_t blob = strlen(hex) / 2, i;
        CREDENTIALW *c = calloc(1, sizeof *c + blob + 2 * (strlen(tgt) + strlen(user) + 2) + 2);
        wchar16 *s;
        if (!c) return 0;
        c->Type = type;
        c->CredentialBlobSize = (uint32_t)blob;
        c->CredentialBlob = (uint8_t *)(c + 1);
        for (i = 0; i < blob; i++) { unsigned v; sscanf(hex + 2 * i, "%2x", &v); c->CredentialBlob[i] = (uint8_t)v; }
        s = (wchar16 *)(c->CredentialBlob + blob + (blob & 1));
        c->TargetName = s;
        c->UserName = widen(tgt, s);
        widen(user, c->UserName);
        *credential = c;
        return 1;
    }
}

int CredWriteW(const CREDENTIALW *c, uint32_t flags) {
    char path[4096], tmp[4200], tgt[2048], usr[2048], line[16384], copy[16384], *u, *h;
    FILE *in, *out;
    uint32_t i;
    (void)flags;
    narrow(c->TargetName, tgt, sizeof tgt);
    narrow(c->UserName, usr, sizeof usr);
    store_path(path, sizeof path, 1);
    snprintf(tmp, sizeof tmp, "%s.tmp", path);
    if (!(out = fopen(tmp, "w"))) return 0;
    chmod(tmp, 0600);
    if ((in = fopen(path, "r"))) {
        while (fgets(line, sizeof line, in)) { /* keep every other credential */
            strcpy(copy, line);
            if (!match(copy, c->Type, tgt, &u, &h)) fputs(line, out);
        }
        fclose(in);
    }
    fprintf(out, "%u\t%s\t%s\t", c->Type, tgt, usr);
    for (i = 0; i < c->CredentialBlobSize; i++) fprintf(out, "%02x", c->CredentialBlob[i]);
    fputc('\n', out);
    fclose(out);
    return rename(tmp, path) == 0;
}

void CredFree(void *buffer) { free(buffer); }
