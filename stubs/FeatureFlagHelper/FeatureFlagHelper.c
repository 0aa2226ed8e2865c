/* Stand-in for the Receiver's native FeatureFlagHelper.dll, which no package serves: the 16 exports that
   FeatureFlagDotNetHelper looks up. At each call it reads its flags from FeatureFlags.txt, one key=value
   a line, in the folder it was loaded from. Text crosses as UTF-16 (Mono's LPWStr); bool is a 4-byte int. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

enum { FLAG_FOUND, FLAG_NOTFOUND };

/* Decodes UTF-8 text into at most max UTF-16 units, terminator included. */
static void utf8_to_utf16(const char *text, uint16_t *out, size_t max)
{
    const unsigned char *p = (const unsigned char *)text;
    size_t n = 0;

    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;

        if (more)
            c &= 0x3F >> more;
        while (more-- > 0 && (*p & 0xC0) == 0x80)
            c = c << 6 | (*p++ & 0x3F);
        if (n + 1 + (c > 0xFFFF) >= max)
            break;
        if (c > 0xFFFF) {
            out[n++] = 0xD800 | (c - 0x10000) >> 10;
            c = 0xDC00 | (c & 0x3FF);
        }
        out[n++] = (uint16_t)c;
    }
    out[n] = 0;
}

/* Copies the value of key in FeatureFlags.txt into value; 0 when the file or the key is missing. */
static int find_flag(const uint16_t *key, char *value, size_t size)
{
    char path[4096], line[1024];
    uint16_t name[1024];
    const char *slash;
    Dl_info self;
    FILE *file;
    int found = 0;

    if (!dladdr((void *)find_flag, &self))
        return 0;
    slash = strrchr(self.dli_fname, '/');
    snprintf(path, sizeof path, "%.*sFeatureFlags.txt", slash ? (int)(slash - self.dli_fname + 1) : 0, self.dli_fname);
    if (!(file = fopen(path, "r")))
        return 0;
    while (!found && fgets(line, sizeof line, file)) {
        char *equals = strchr(line, '=');
        size_t k = 0;

        if (!equals)
            continue;
        *equals = 0;
        utf8_to_utf16(line, name, 1024);
        while (key[k] && key[k] == name[k])
            k++;
        if (key[k] == name[k]) {
            equals[1 + strcspn(equals + 1, "\r\n")] = 0;
            snprintf(value, size, "%s", equals + 1);
            found = 1;
        }
    }
    fclose(file);
    return found;
}

int isFeatureEnabled(const uint16_t *key, int *status)
{
    char value[1024];

    *status = find_flag(key, value, sizeof value) ? FLAG_FOUND : FLAG_NOTFOUND;
    return *status == FLAG_FOUND && (strcasecmp(value, "true") == 0 || strtoul(value, NULL, 10) != 0);
}

int getFeatureFlagStringValue(const uint16_t *key, uint16_t *value, int32_t size)
{
    char text[1024] = "";
    int status = find_flag(key, text, sizeof text) ? FLAG_FOUND : FLAG_NOTFOUND;

    utf8_to_utf16(text, value, (size_t)size);
    return status;
}

int32_t getFeatureFlagDwordValue(const uint16_t *key, int *status)
{
    char value[1024];

    *status = find_flag(key, value, sizeof value) ? FLAG_FOUND : FLAG_NOTFOUND;
    return *status == FLAG_FOUND ? (int32_t)strtoul(value, NULL, 10) : 0;
}

/* Each named switch reads the flag whose key is its own name; off when absent. */
#define SWITCH(name) \
    int name(void) \
    { \
        int status; \
        return isFeatureEnabled(u"" #name, &status); \
    }

SWITCH(isAuthmanLiteEnabled)
SWITCH(isLongLivedTokenEnabled)
SWITCH(isConnectionLeaseEnabled)
SWITCH(isSentryCrashReportingEnabled)
SWITCH(isIcaFileInMemoryEnabled)
SWITCH(isSendNetworkInfoToCASEnabled)
SWITCH(isHTTPRedirectionEnabled)
SWITCH(isUserAgentControllerEnabled)
SWITCH(isTokenStoringEnabled)
SWITCH(isProxyAuthUIEnabled)
SWITCH(isConfigAccountFromSelfServiceEnabled)
SWITCH(isSoftwareRenderingEnabledforSelfService)

int32_t GetUpdaterChannelingConfig(void)
{
    int status;

    return getFeatureFlagDwordValue(u"GetUpdaterChannelingConfig", &status);
}
