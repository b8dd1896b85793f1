/*
 * Stand-in for Windows' kernel32 on Linux: only GetPrivateProfileString, the one function of it that
 * the programs' IniFile calls. Mono maps DllImport("kernel32") to libkernel32.so beside the program,
 * and passes the strings as UTF-8. Sections and keys match case-insensitively, as on Windows; the value
 * is trimmed; a missing file, section or key gives the default; at most size-1 characters are copied.
 */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

static int copy_out(const char *value, char *ret, int size)
{
    int n;
    if (ret == NULL || size <= 0) return 0;
    n = (int)strlen(value);
    if (n > size - 1) n = size - 1;
    memcpy(ret, value, (size_t)n);
    ret[n] = '\0';
    return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *file)
{
    char line[4096];
    int in_section = 0;
    FILE *f = fopen(file, "r");
    if (def == NULL) def = "";
    if (f == NULL || section == NULL || key == NULL) {
        if (f) fclose(f);
        return copy_out(def, ret, size);
    }
    while (fgets(line, sizeof line, f)) {
        char *s = line, *eq;
        if ((unsigned char)s[0] == 0xEF && (unsigned char)s[1] == 0xBB && (unsigned char)s[2] == 0xBF) s += 3;
        s = trim(s);
        if (*s == '[') {
            char *close = strchr(s, ']');
            if (close) *close = '\0';
            in_section = strcasecmp(trim(s + 1), section) == 0;
            continue;
        }
        if (!in_section || *s == ';' || (eq = strchr(s, '=')) == NULL) continue;
        *eq = '\0';
        if (strcasecmp(trim(s), key) == 0) {
            int n = copy_out(trim(eq + 1), ret, size);
            fclose(f);
            return n;
        }
    }
    fclose(f);
    return copy_out(def, ret, size);
}
