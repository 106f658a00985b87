/* Stand-in for the Windows registry calls of advapi32.dll that Registry64 makes, for Mono on Linux.
 * Keys are folders and values are files under $SETUP_STUBS_STATE/registry/<hive>; names are stored
 * in lower case, so they match without regard to case. A string value is the file's text; a DWORD
 * is stored as "dword:" and eight hex digits, as in .reg files. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_MORE_DATA 234
#define REG_SZ 1
#define REG_DWORD 4

static const char *hives[] = {"hkey_classes_root", "hkey_current_user", "hkey_local_machine", "hkey_users"};

/* Builds <key>/<sub> in lower case with '/' for '\'. The key is a hive or a handle from here. */
static int key_path(intptr_t key, const char *sub, char *out, size_t size) {
    const char *state = getenv("SETUP_STUBS_STATE");
    int n;
    if (key >= (intptr_t)(int32_t)0x80000000 && key <= (intptr_t)(int32_t)0x80000003)
        n = state ? snprintf(out, size, "%s/registry/%s", state, hives[key - (intptr_t)(int32_t)0x80000000]) : -1;
    else
        n = snprintf(out, size, "%s", (const char *)key);
    if (n < 0)
        return ERROR_ACCESS_DENIED;
    if (sub && *sub)
        snprintf(out + n, size - n, "/%s", sub);
    for (char *c = out + n; *c; c++)
        *c = *c == '\\' ? '/' : (*c >= 'A' && *c <= 'Z' ? *c + 32 : *c);
    return 0;
}

int RegOpenKeyEx(intptr_t key, const char *sub, int options, int sam, intptr_t *result) {
    char path[4096];
    struct stat st;
    int error = key_path(key, sub, path, sizeof path);
    if (error)
        return error;
    if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode))
        return ERROR_FILE_NOT_FOUND;
    *result = (intptr_t)strdup(path);
    return 0;
}

int RegCreateKeyEx(intptr_t key, const char *sub, int reserved, const char *cls, int options, int sam,
                   intptr_t security, intptr_t *result, int *disposition) {
    char path[4096];
    int error = key_path(key, sub, path, sizeof path);
    if (error)
        return error;
    *disposition = 2;
    for (char *c = path + 1;; c++) {
        if (*c != '/' && *c != 0)
            continue;
        char end = *c;
        *c = 0;
        if (mkdir(path, 0755) == 0)
            *disposition = 1;
        else if (errno != EEXIST)
            return ERROR_ACCESS_DENIED;
        *c = end;
        if (!end)
            break;
    }
    *result = (intptr_t)strdup(path);
    return 0;
}

int RegCloseKey(intptr_t key) {
    free((void *)key);
    return 0;
}

int RegSetValueEx(intptr_t key, const char *name, int reserved, int type, const char *data, int size) {
    char path[4096];
    key_path(key, name && *name ? name : "@", path, sizeof path);
    FILE *file = fopen(path, "w");
    if (!file)
        return ERROR_ACCESS_DENIED;
    if (type == REG_DWORD)
        fprintf(file, "dword:%08x", *(const uint32_t *)data);
    else
        fwrite(data, 1, type == REG_SZ ? strnlen(data, size) : (size_t)size, file);
    fclose(file);
    return 0;
}

int RegQueryValueExW(intptr_t key, const uint16_t *name, int reserved, uint32_t *type, uint16_t *data, uint32_t *size) {
    char utf8[1024], path[4096], text[4096];
    size_t n = 0, length = 0;
    for (; name && *name && n < sizeof utf8 - 4; name++) /* UTF-16 to UTF-8, for the value's name */
        if (*name < 0x80)
            utf8[n++] = (char)*name;
        else if (*name < 0x800)
            utf8[n++] = (char)(0xC0 | *name >> 6), utf8[n++] = (char)(0x80 | (*name & 0x3F));
        else
            utf8[n++] = (char)(0xE0 | *name >> 12), utf8[n++] = (char)(0x80 | (*name >> 6 & 0x3F)), utf8[n++] = (char)(0x80 | (*name & 0x3F));
    utf8[n] = 0;
    key_path(key, n ? utf8 : "@", path, sizeof path);
    FILE *file = fopen(path, "r");
    if (!file)
        return ERROR_FILE_NOT_FOUND;
    n = fread(text, 1, sizeof text - 1, file);
    fclose(file);
    text[n] = 0;
    if (strncmp(text, "dword:", 6) == 0) {
        *type = REG_DWORD;
        if (*size < 4)
            return *size = 4, ERROR_MORE_DATA;
        *(uint32_t *)data = (uint32_t)strtoul(text + 6, NULL, 16);
        *size = 4;
        return 0;
    }
    *type = REG_SZ;
    uint16_t wide[4096];
    for (unsigned char *c = (unsigned char *)text; *c;) /* UTF-8 to UTF-16, for the value's text */
        if (*c < 0x80)
            wide[length++] = *c++;
        else if (*c < 0xE0)
            wide[length++] = (uint16_t)((c[0] & 0x1F) << 6 | (c[1] & 0x3F)), c += 2;
        else
            wide[length++] = (uint16_t)((c[0] & 0x0F) << 12 | (c[1] & 0x3F) << 6 | (c[2] & 0x3F)), c += 3;
    wide[length++] = 0;
    if (*size < length * 2)
        return *size = (uint32_t)(length * 2), ERROR_MORE_DATA;
    memcpy(data, wide, length * 2);
    *size = (uint32_t)(length * 2);
    return 0;
}
