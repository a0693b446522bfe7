/*
 * Stand-in for the Windows DLL functions LORRILIA calls through [DllImport]:
 *   wininet  InternetGetConnectedState
 *   user32   GetDC, ReleaseDC
 *   gdi32    GetDeviceCaps (LOGPIXELSX/Y)
 *   kernel32 GetUserGeoID
 *   advapi32 RegOpenKeyEx, RegQueryValueEx, RegCloseKey
 * Built with gcc into build/App/libwinapi.so; Mono maps the Windows DLL names onto it with the
 * <dllmap> entries of dllmap.config, copied next to each assembly as <assembly>.config.
 * Each function answers from this machine:
 *   - the connected state from the default route in /proc/net/route;
 *   - the screen's DPI is 96, the X11 default (no display is queried);
 *   - the user's GEOID from the country of the locale (LC_ALL, else LC_CTYPE, else LANG);
 *   - registry values from Mono's registry store, the files Microsoft.Win32.Registry writes:
 *     a folder per key (lower-case names) holding values.xml; HKLM under
 *     $MONO_REGISTRY_PATH/LocalMachine (default /etc/mono/registry/LocalMachine),
 *     HKCU under $HOME/.mono/registry/CurrentUser.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_DATA 13
#define ERROR_MORE_DATA 234
#define INTERNET_CONNECTION_LAN 0x02
#define INTERNET_CONNECTION_CONFIGURED 0x40

/* TRUE when an IPv4 default route is up on an interface other than loopback. */
int InternetGetConnectedState(int *flags, int reserved)
{
    char line[512], iface[64];
    unsigned int dest, gateway, routeFlags;
    int connected = 0;
    FILE *f = fopen("/proc/net/route", "r");

    if (f != NULL)
    {
        while (!connected && fgets(line, sizeof line, f) != NULL)
        {
            if (sscanf(line, "%63s %x %x %x", iface, &dest, &gateway, &routeFlags) == 4
                && dest == 0 && (routeFlags & 1) && strcmp(iface, "lo") != 0)
                connected = 1;
        }
        fclose(f);
    }
    if (flags != NULL)
        *flags = connected ? INTERNET_CONNECTION_LAN | INTERNET_CONNECTION_CONFIGURED : 0;
    return connected;
}

/* The screen's device context: one fixed non-null handle, nothing to release. */
void *GetDC(void *hwnd)
{
    return (void *)1;
}

int ReleaseDC(void *hwnd, void *hdc)
{
    return 1;
}

/* LOGPIXELSX (88) and LOGPIXELSY (90): 96 dots per inch; other capabilities are not known here. */
int GetDeviceCaps(void *hdc, int index)
{
    return index == 88 || index == 90 ? 96 : 0;
}

/* GEOID of the locale's country for the countries LORRILIA's LocationEnum names, with the numbers it
 * gives them; any other country, or no locale, is GEOID_NOT_AVAILABLE (-1). GeoClass Nation only. */
int GetUserGeoID(int geoClass)
{
    static const char *geoIds = " AU14 CA39 IE68 GB242 DK61 DE94 US244 ES217 FI77 FR84 IT118 JP122 KR134"
                                " NO177 NL176 PL191 BR32 PT193 RU203 SE221 CN45 HK104 TW237 ";
    const char *names[] = { "LC_ALL", "LC_CTYPE", "LANG" };
    const char *locale = NULL, *country, *found;
    char key[5];
    int i;

    for (i = 0; i < 3 && (locale == NULL || *locale == '\0'); i++)
        locale = getenv(names[i]);
    if (geoClass != 16 || locale == NULL || (country = strchr(locale, '_')) == NULL
        || !isupper((unsigned char)country[1]) || !isupper((unsigned char)country[2]))
        return -1;
    snprintf(key, sizeof key, " %c%c", country[1], country[2]);
    found = strstr(geoIds, key);
    return found != NULL && isdigit((unsigned char)found[3]) ? atoi(found + 3) : -1;
}

/* Registry: an open key is a slot holding the key's folder; its handle is the slot number + 1. */
static char *openKeys[64];

static const char *HiveFolder(unsigned long hive, char *buffer, size_t size)
{
    const char *root;

    if (hive == 0x80000002UL)
    {
        root = getenv("MONO_REGISTRY_PATH");
        snprintf(buffer, size, "%s/LocalMachine", root != NULL && *root ? root : "/etc/mono/registry");
    }
    else if (hive == 0x80000001UL && (root = getenv("HOME")) != NULL)
        snprintf(buffer, size, "%s/.mono/registry/CurrentUser", root);
    else
        return NULL;
    return buffer;
}

int RegOpenKeyEx(unsigned long hive, const char *subKey, unsigned int options, int sam, intptr_t *result)
{
    char path[4096];
    size_t length;
    int slot;
    struct stat info;

    *result = 0;
    if (HiveFolder(hive, path, sizeof path) == NULL)
        return ERROR_INVALID_HANDLE;
    length = strlen(path);
    if (subKey != NULL && *subKey)
        snprintf(path + length, sizeof path - length, "/%s", subKey);
    for (; path[length]; length++)
        path[length] = path[length] == '\\' ? '/' : (char)tolower((unsigned char)path[length]);
    if (stat(path, &info) != 0 || !S_ISDIR(info.st_mode))
        return ERROR_FILE_NOT_FOUND;
    for (slot = 0; slot < 64 && openKeys[slot] != NULL; slot++)
        ;
    if (slot == 64)
        return ERROR_INVALID_HANDLE;
    openKeys[slot] = strdup(path);
    *result = slot + 1;
    return ERROR_SUCCESS;
}

int RegCloseKey(int key)
{
    if (key <= 0 || key > 64 || openKeys[key - 1] == NULL)
        return ERROR_INVALID_HANDLE;
    free(openKeys[key - 1]);
    openKeys[key - 1] = NULL;
    return ERROR_SUCCESS;
}

/* Copies text, undoing the XML escapes Mono writes, into out (NUL-terminated); returns the length. */
static size_t Unescape(const char *text, size_t length, char *out)
{
    static const char *entities[][2] = { { "&amp;", "&" }, { "&lt;", "<" }, { "&gt;", ">" }, { "&quot;", "\"" }, { "&apos;", "'" } };
    size_t i = 0, n = 0, e;

    while (i < length)
    {
        for (e = 0; e < 5 && strncmp(text + i, entities[e][0], strlen(entities[e][0])) != 0; e++)
            ;
        if (e < 5)
        {
            out[n++] = entities[e][1][0];
            i += strlen(entities[e][0]);
        }
        else
            out[n++] = text[i++];
    }
    out[n] = '\0';
    return n;
}

/* Reads a string value (REG_SZ, or REG_EXPAND_SZ unexpanded) of an open key from its values.xml. */
int RegQueryValueEx(int key, const char *name, int reserved, unsigned int *type, char *data, unsigned int *size)
{
    char path[4200], wanted[1024], *xml = NULL, *entry, *text, *end, *typeName, *value;
    size_t length = 0;
    long fileSize;
    FILE *f;
    int status = ERROR_FILE_NOT_FOUND;

    if (key <= 0 || key > 64 || openKeys[key - 1] == NULL)
        return ERROR_INVALID_HANDLE;
    snprintf(path, sizeof path, "%s/values.xml", openKeys[key - 1]);
    if ((f = fopen(path, "rb")) == NULL)
        return ERROR_FILE_NOT_FOUND;
    fseek(f, 0, SEEK_END);
    fileSize = ftell(f);
    rewind(f);
    xml = malloc(fileSize + 1);
    xml[fread(xml, 1, fileSize, f)] = '\0';
    fclose(f);

    for (entry = strstr(xml, "<value name=\""); entry != NULL; entry = strstr(entry + 1, "<value name=\""))
    {
        text = entry + 13;
        end = strchr(text, '"');
        if (end == NULL || (size_t)(end - text) >= sizeof wanted)
            continue;
        Unescape(text, end - text, wanted);
        if (strcasecmp(wanted, name != NULL ? name : "") != 0)
            continue;
        typeName = strstr(end, "type=\"");
        if (typeName == NULL || (text = strchr(typeName, '>')) == NULL)
            break;
        end = text[-1] == '/' ? text + 1 : strstr(text, "</value>");
        if (end == NULL)
            break;
        if (strncmp(typeName + 6, "string\"", 7) != 0 && strncmp(typeName + 6, "expand\"", 7) != 0)
        {
            status = ERROR_INVALID_DATA;
            break;
        }
        if (type != NULL)
            *type = typeName[6] == 'e' ? 2 : 1;
        value = malloc(end - text);
        length = Unescape(text + 1, end - text - 1, value) + 1;
        if (data != NULL && size != NULL && length <= *size)
        {
            memcpy(data, value, length);
            status = ERROR_SUCCESS;
        }
        else
            status = data == NULL ? ERROR_SUCCESS : ERROR_MORE_DATA;
        if (size != NULL)
            *size = (unsigned int)length;
        free(value);
        break;
    }
    free(xml);
    return status;
}
