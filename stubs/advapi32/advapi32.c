/*
 * Stands in for advapi32.dll!LookupAccountName (LookupAccountNameW), which Linux lacks.
 * Mapped for AzMan.dll by the <dllmap> in AzMan/AzMan.dll.config.
 *
 * An account known to this machine (a local user, else a local group, as getpwnam/getgrnam find it)
 * maps to the SID S-1-22-1-<uid> ("Unix User") or S-1-22-2-<gid> ("Unix Group"); the name may carry
 * this machine's name as domain ("host\name"). Follows the Win32 protocol: buffers too small give
 * ERROR_INSUFFICIENT_BUFFER with the sizes needed, an unknown name gives ERROR_NONE_MAPPED, another
 * machine gives RPC_S_SERVER_UNAVAILABLE. Mono's Marshal.GetLastWin32Error() reads errno on Linux.
 */
#include <errno.h>
#include <grp.h>
#include <pwd.h>
#include <stdint.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NONE_MAPPED 1332
#define RPC_S_SERVER_UNAVAILABLE 1722
#define SID_TYPE_USER 1
#define SID_TYPE_GROUP 2
#define SID_SIZE 16

/* UTF-16 (as Mono marshals LPWStr) to UTF-8; returns 0 when it does not fit */
static int to_utf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    while (in && *in) {
        uint32_t c = *in++;
        if (c >= 0xD800 && c < 0xDC00 && *in >= 0xDC00 && *in < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*in++ - 0xDC00);
        if (n + 4 >= size)
            return 0;
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = 0xC0 | (c >> 6); out[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[n++] = 0xE0 | (c >> 12); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
        else { out[n++] = 0xF0 | (c >> 18); out[n++] = 0x80 | ((c >> 12) & 0x3F); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    }
    out[n] = 0;
    return 1;
}

int LookupAccountName(const uint16_t *lpSystemName, const uint16_t *lpAccountName, uint8_t *Sid, uint32_t *cbSid,
                      uint16_t *ReferencedDomainName, uint32_t *cchReferencedDomainName, int *peUse)
{
    char system[256], account[512], host[256] = "";
    const char *name, *domain;
    struct passwd *pw;
    struct group *gr;
    uint32_t rid, kind, len, i;

    gethostname(host, sizeof host - 1);
    if (!to_utf8(lpSystemName, system, sizeof system) || !to_utf8(lpAccountName, account, sizeof account)) {
        errno = ERROR_NONE_MAPPED;
        return 0;
    }
    if (system[0] && strcasecmp(system[0] == '\\' && system[1] == '\\' ? system + 2 : system, host) != 0) {
        errno = RPC_S_SERVER_UNAVAILABLE;
        return 0;
    }

    /* "host\name" names a local account; any other domain is not known here */
    name = strchr(account, '\\');
    if (name) {
        *(char *)name = 0;
        if (strcasecmp(account, host) != 0) {
            errno = ERROR_NONE_MAPPED;
            return 0;
        }
        name++;
    }
    else {
        name = account;
    }

    if (*name && (pw = getpwnam(name)) != NULL) {
        kind = 1; rid = pw->pw_uid; domain = "Unix User";
    }
    else if (*name && (gr = getgrnam(name)) != NULL) {
        kind = 2; rid = gr->gr_gid; domain = "Unix Group";
    }
    else {
        errno = ERROR_NONE_MAPPED;
        return 0;
    }

    len = (uint32_t)strlen(domain);
    if (Sid == NULL || *cbSid < SID_SIZE || ReferencedDomainName == NULL || *cchReferencedDomainName < len + 1) {
        *cbSid = SID_SIZE;
        *cchReferencedDomainName = len + 1;
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }

    /* revision 1, two sub-authorities, authority 22 (big-endian), sub-authorities little-endian */
    memset(Sid, 0, SID_SIZE);
    Sid[0] = 1;
    Sid[1] = 2;
    Sid[7] = 22;
    for (i = 0; i < 4; i++) {
        Sid[8 + i] = (uint8_t)(kind >> (8 * i));
        Sid[12 + i] = (uint8_t)(rid >> (8 * i));
    }
    *cbSid = SID_SIZE;
    for (i = 0; i <= len; i++)
        ReferencedDomainName[i] = (uint16_t)domain[i];
    *cchReferencedDomainName = len;
    *peUse = kind == 1 ? SID_TYPE_USER : SID_TYPE_GROUP;
    return 1;
}
