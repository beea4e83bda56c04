/*
 * Stand-in for the two Windows INI-file calls that AntennaModelNGCRdata imports from kernel32,
 * GetPrivateProfileInt and GetPrivateProfileString, so that the NGCR2 reader runs on Linux in the
 * tests. The test project builds it into libkernel32.so beside the test assembly. The runtime
 * passes the strings as UTF-16 (CharSet.Unicode) and looks the entry points up by these names.
 *
 * It reads the file for real: "[section]" lines and "key = value" lines, section and key matched
 * without regard to case; lines starting with ';' or '#' are comments. The file's bytes are taken
 * one character each.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t utf16;

/* UTF-16 to UTF-8, cut to fit cap bytes with the terminator. */
static void to_utf8(const utf16 *text, char *out, size_t cap)
{
    size_t n = 0;
    for (; text && *text; text++) {
        uint32_t c = *text;
        char bytes[4];
        int len;
        if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
        }
        if (c < 0x80) { bytes[0] = (char)c; len = 1; }
        else if (c < 0x800) { bytes[0] = (char)(0xC0 | c >> 6); bytes[1] = (char)(0x80 | (c & 0x3F)); len = 2; }
        else if (c < 0x10000) { bytes[0] = (char)(0xE0 | c >> 12); bytes[1] = (char)(0x80 | ((c >> 6) & 0x3F)); bytes[2] = (char)(0x80 | (c & 0x3F)); len = 3; }
        else { bytes[0] = (char)(0xF0 | c >> 18); bytes[1] = (char)(0x80 | ((c >> 12) & 0x3F)); bytes[2] = (char)(0x80 | ((c >> 6) & 0x3F)); bytes[3] = (char)(0x80 | (c & 0x3F)); len = 4; }
        if (n + len >= cap) break;
        memcpy(out + n, bytes, len);
        n += len;
    }
    out[n] = '\0';
}

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

/* Copies the value of key in section of the file into value; 0 when the file, section or key is missing. */
static int find_value(const utf16 *section16, const utf16 *key16, const utf16 *path16, char *value, size_t cap)
{
    char section[256], key[256], path[4096], line[4096];
    int in_section = 0, found = 0;
    FILE *file;

    to_utf8(section16, section, sizeof section);
    to_utf8(key16, key, sizeof key);
    to_utf8(path16, path, sizeof path);
    file = fopen(path, "r");
    if (!file) return 0;

    while (!found && fgets(line, sizeof line, file)) {
        char *text = trim(line), *equals;
        if (*text == ';' || *text == '#' || *text == '\0') continue;
        if (*text == '[') {
            char *close = strchr(text, ']');
            if (close) *close = '\0';
            in_section = strcasecmp(trim(text + 1), section) == 0;
        } else if (in_section && (equals = strchr(text, '=')) != NULL) {
            *equals = '\0';
            if (strcasecmp(trim(text), key) == 0) {
                snprintf(value, cap, "%s", trim(equals + 1));
                found = 1;
            }
        }
    }
    fclose(file);
    return found;
}

/* The value's leading number, or defValue when the file, section or key is missing. */
unsigned int GetPrivateProfileInt(const utf16 *section, const utf16 *key, int defValue, const utf16 *path)
{
    char value[4096];
    if (!find_value(section, key, path, value, sizeof value)) return (unsigned int)defValue;
    return (unsigned int)strtol(value, NULL, 10);
}

/* Copies at most size - 1 characters of the value (or of def) and the terminator; returns the count copied. */
int GetPrivateProfileString(const utf16 *section, const utf16 *key, const utf16 *def, utf16 *retVal, int size, const utf16 *path)
{
    char value[4096];
    int n = 0;
    if (size <= 0) return 0;
    if (find_value(section, key, path, value, sizeof value)) {
        for (; value[n] && n < size - 1; n++) retVal[n] = (unsigned char)value[n];
    } else {
        for (; def && def[n] && n < size - 1; n++) retVal[n] = def[n];
    }
    retVal[n] = 0;
    return n;
}
