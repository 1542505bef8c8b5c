/* Stands in for the Windows network management library (Netapi32.dll), which this host lacks:
   only the calls that 043's NetApi32 class makes to read a user's account. Every server name
   means this machine; a user is an account of its user database (getpwnam), the full name the
   first field of its GECOS entry. Strings are UTF-16, as the callers marshal them. */
#include <pwd.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define NERR_Success 0
#define ERROR_INVALID_LEVEL 124
#define NERR_UserNotFound 2221

typedef uint16_t wchar;

typedef struct
{
    wchar *name;
    wchar *comment;
    wchar *usr_comment;
    wchar *full_name;
} USER_INFO_10;

/* Copies UTF-16 text into UTF-8 (at most size bytes with the terminator). */
static void narrow(const wchar *text, char *out, size_t size)
{
    size_t n = 0;
    for (; text && *text && n + 4 < size; text++)
    {
        uint32_t c = *text;
        if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (text[1] - 0xDC00);
            text++;
        }
        if (c < 0x80)
            out[n++] = (char)c;
        else if (c < 0x800)
        {
            out[n++] = (char)(0xC0 | c >> 6);
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            out[n++] = (char)(0xE0 | c >> 12);
            out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            out[n++] = (char)(0xF0 | c >> 18);
            out[n++] = (char)(0x80 | (c >> 12 & 0x3F));
            out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

/* Copies count bytes of UTF-8 text into UTF-16 at out and returns the character after its
   terminator. */
static wchar *widen(const char *text, size_t count, wchar *out)
{
    const unsigned char *s = (const unsigned char *)text, *end = s + count;
    while (s < end)
    {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more ? 0x3F >> more : 0x7F;
        for (; more && s < end; more--)
            c = c << 6 | (*s++ & 0x3F);
        if (c >= 0x10000)
        {
            *out++ = (wchar)(0xD800 + ((c - 0x10000) >> 10));
            c = 0xDC00 + ((c - 0x10000) & 0x3FF);
        }
        *out++ = (wchar)c;
    }
    *out++ = 0;
    return out;
}

/* Level 10: the account name, two empty comments and the full name, in one buffer. */
int NetUserGetInfo(const wchar *server, const wchar *user, uint32_t level, void **buffer)
{
    char name[256];
    struct passwd *account;
    size_t nameLength, fullLength;
    USER_INFO_10 *info;

    *buffer = NULL;
    if (level != 10)
        return ERROR_INVALID_LEVEL;
    narrow(user, name, sizeof name);
    account = getpwnam(name);
    if (account == NULL)
        return NERR_UserNotFound;
    nameLength = strlen(account->pw_name);
    fullLength = account->pw_gecos ? strcspn(account->pw_gecos, ",") : 0;
    info = malloc(sizeof *info + (nameLength + fullLength + 4) * sizeof(wchar));
    if (info == NULL)
        return 8; /* ERROR_NOT_ENOUGH_MEMORY */
    info->name = (wchar *)(info + 1);
    info->comment = widen(account->pw_name, nameLength, info->name);
    info->usr_comment = widen("", 0, info->comment);
    info->full_name = widen("", 0, info->usr_comment);
    widen(account->pw_gecos ? account->pw_gecos : "", fullLength, info->full_name);
    *buffer = info;
    return NERR_Success;
}

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return NERR_Success;
}
