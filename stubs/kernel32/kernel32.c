/* Stand-in for the two kernel32 functions wssupport imports (FileUtil), built off Windows to
 * libkernel32.so beside wssupport.exe. GetPrivateProfileStringW reads a key of a section of an
 * INI file (ASCII), GetFileAttributes tells whether a path exists. An alternate data stream
 * "file:Zone.Identifier:$DATA" is a plain file of that name here. Strings come as UTF-16. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <uchar.h>

/* UTF-16 (BMP) to UTF-8. */
static void narrow(const char16_t *in, char *out, size_t size)
{
    size_t n = 0;
    for (; in && *in && n + 4 < size; in++) {
        if (*in < 0x80) out[n++] = (char)*in;
        else if (*in < 0x800) { out[n++] = 0xC0 | (*in >> 6); out[n++] = 0x80 | (*in & 0x3F); }
        else { out[n++] = 0xE0 | (*in >> 12); out[n++] = 0x80 | ((*in >> 6) & 0x3F); out[n++] = 0x80 | (*in & 0x3F); }
    }
    out[n] = 0;
}

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = 0;
    return s;
}

int GetPrivateProfileStringW(const char16_t *app, const char16_t *key, const char16_t *def,
                             char16_t *ret, int size, const char16_t *file)
{
    char section[1024], name[1024], path[4096], line[4096], value[4096] = "", *s, *eq;
    int in_section = 0, n = 0;
    FILE *f;
    narrow(app, section, sizeof section);
    narrow(key, name, sizeof name);
    narrow(def, value, sizeof value);
    narrow(file, path, sizeof path);
    if ((f = fopen(path, "r"))) {
        while (fgets(line, sizeof line, f)) {
            s = trim(line);
            if (*s == '[') {
                if ((eq = strchr(s, ']'))) *eq = 0;
                in_section = strcasecmp(s + 1, section) == 0;
            } else if (in_section && (eq = strchr(s, '='))) {
                *eq = 0;
                if (strcasecmp(trim(s), name) == 0) {
                    strcpy(value, trim(eq + 1));
                    break;
                }
            }
        }
        fclose(f);
    }
    for (; value[n] && n < size - 1; n++)
        ret[n] = (unsigned char)value[n];
    if (size > 0) ret[n] = 0;
    return n;
}

int GetFileAttributes(const char16_t *file)
{
    char path[4096];
    struct stat st;
    narrow(file, path, sizeof path);
    if (stat(path, &st) != 0) return -1;
    return S_ISDIR(st.st_mode) ? 0x10 : 0x80;
}
