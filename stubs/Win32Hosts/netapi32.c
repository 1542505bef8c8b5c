/* Stands in for netapi32.dll (Windows accounts and groups) on this machine: the accounts and groups
   are the local ones (passwd and group databases); there is no domain controller. Strings are
   UTF-16, and each result is one block that NetApiBufferFree releases. */
#include <grp.h>
#include <pwd.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/types.h>

typedef uint16_t wchar16;

#define NERR_Success 0
#define ERROR_NO_SUCH_DOMAIN 1355
#define ERROR_NO_SUCH_ALIAS 1376
#define NERR_UserNotFound 2221
#define SidTypeUser 1

static char *to_utf8(const wchar16 *s)
{
    size_t n = 0, i = 0;
    char *out;
    if (s == NULL)
        return NULL;
    while (s[n])
        n++;
    out = malloc(n * 3 + 1);
    for (size_t k = 0; k < n; k++) {
        wchar16 c = s[k];
        if (c < 0x80) {
            out[i++] = (char)c;
        } else if (c < 0x800) {
            out[i++] = (char)(0xC0 | (c >> 6));
            out[i++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[i++] = (char)(0xE0 | (c >> 12));
            out[i++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[i++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[i] = 0;
    return out;
}

/* A result block: count records of recsize bytes, whose string fields are filled by put(). */
typedef struct {
    char *block;
    size_t size, used;
} Block;

static void *block_new(Block *b, size_t records)
{
    b->size = records + 256;
    b->used = records;
    b->block = calloc(1, b->size);
    return b->block;
}

static wchar16 *put(Block *b, size_t recordOffset, const char *s)
{
    size_t n = strlen(s), need = (n + 1) * sizeof(wchar16), start = (b->used + 1) & ~(size_t)1, k = 0;
    wchar16 *w;
    if (start + need > b->size) {
        b->size = (start + need) * 2;
        b->block = realloc(b->block, b->size);
    }
    w = (wchar16 *)(b->block + start);
    for (const unsigned char *p = (const unsigned char *)s; *p;) {
        if (*p < 0x80) {
            w[k++] = *p++;
        } else if ((*p & 0xE0) == 0xC0 && p[1]) {
            w[k++] = (wchar16)(((p[0] & 0x1F) << 6) | (p[1] & 0x3F));
            p += 2;
        } else if (p[1] && p[2]) {
            w[k++] = (wchar16)(((p[0] & 0x0F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F));
            p += 3;
        } else {
            p++;
        }
    }
    w[k] = 0;
    b->used = start + need;
    /* The record keeps an offset until the block stops moving; fix() turns it into a pointer. */
    *(size_t *)(b->block + recordOffset) = start;
    return w;
}

static void fix(Block *b, size_t recordOffset)
{
    size_t *field = (size_t *)(b->block + recordOffset);
    *field = (size_t)(b->block + *field);
}

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return NERR_Success;
}

int DsGetDcName(const wchar16 *computer, const wchar16 *domain, void *guid, const wchar16 *site, uint32_t flags, void **info)
{
    *info = NULL;
    return ERROR_NO_SUCH_DOMAIN;
}

/* USER_INFO_10: name, comment, user comment, full name (the first field of the account's gecos). */
int NetUserGetInfo(const wchar16 *server, const wchar16 *user, uint32_t level, void **buffer)
{
    char *name = to_utf8(user), full[256];
    struct passwd *pw = name ? getpwnam(name) : NULL;
    Block b;
    *buffer = NULL;
    if (pw == NULL) {
        free(name);
        return NERR_UserNotFound;
    }
    strncpy(full, pw->pw_gecos ? pw->pw_gecos : "", sizeof full - 1);
    full[sizeof full - 1] = 0;
    full[strcspn(full, ",")] = 0;
    block_new(&b, 4 * sizeof(void *));
    put(&b, 0, pw->pw_name);
    put(&b, sizeof(void *), "");
    put(&b, 2 * sizeof(void *), "");
    put(&b, 3 * sizeof(void *), full);
    for (int i = 0; i < 4; i++)
        fix(&b, i * sizeof(void *));
    free(name);
    *buffer = b.block;
    return NERR_Success;
}

/* LOCALGROUP_USERS_INFO_0: the names of the groups the account belongs to. */
int NetUserGetLocalGroups(const wchar16 *server, const wchar16 *user, uint32_t level, uint32_t flags, void **buffer,
                          uint32_t maxLength, uint32_t *read, uint32_t *total)
{
    char *name = to_utf8(user);
    struct passwd *pw = name ? getpwnam(name) : NULL;
    int count = 64;
    gid_t *groups;
    Block b;
    *buffer = NULL;
    *read = *total = 0;
    if (pw == NULL) {
        free(name);
        return NERR_UserNotFound;
    }
    groups = malloc(count * sizeof(gid_t));
    if (getgrouplist(pw->pw_name, pw->pw_gid, groups, &count) < 0) {
        groups = realloc(groups, count * sizeof(gid_t));
        getgrouplist(pw->pw_name, pw->pw_gid, groups, &count);
    }
    block_new(&b, count * sizeof(void *));
    for (int i = 0; i < count; i++) {
        struct group *gr = getgrgid(groups[i]);
        if (gr != NULL)
            put(&b, (*read)++ * sizeof(void *), gr->gr_name);
    }
    for (uint32_t i = 0; i < *read; i++)
        fix(&b, i * sizeof(void *));
    *total = *read;
    free(groups);
    free(name);
    *buffer = b.block;
    return NERR_Success;
}

/* LOCALGROUP_MEMBERS_INFO_1 (sid, sid use, name): the group's listed members and the accounts
   whose primary group it is. All in one call. */
int NetLocalGroupGetMembers(const wchar16 *server, const wchar16 *groupName, uint32_t level, void **buffer,
                            uint32_t maxLength, uint32_t *read, uint32_t *total, void **resume)
{
    const size_t rec = 3 * sizeof(void *);
    char *name = to_utf8(groupName);
    struct group *gr = name ? getgrnam(name) : NULL;
    struct passwd *pw;
    gid_t gid;
    size_t n = 0, cap = 16;
    char **members;
    Block b;
    *buffer = NULL;
    *read = *total = 0;
    if (gr == NULL) {
        free(name);
        return ERROR_NO_SUCH_ALIAS;
    }
    gid = gr->gr_gid;
    members = malloc(cap * sizeof(char *));
    for (char **m = gr->gr_mem; *m; m++) {
        if (n == cap)
            members = realloc(members, (cap *= 2) * sizeof(char *));
        members[n++] = strdup(*m);
    }
    setpwent();
    while ((pw = getpwent()) != NULL) {
        if (pw->pw_gid != gid)
            continue;
        if (n == cap)
            members = realloc(members, (cap *= 2) * sizeof(char *));
        members[n++] = strdup(pw->pw_name);
    }
    endpwent();
    block_new(&b, n * rec);
    for (size_t i = 0; i < n; i++) {
        *(int32_t *)(b.block + i * rec + sizeof(void *)) = SidTypeUser;
        put(&b, i * rec + 2 * sizeof(void *), members[i]);
        free(members[i]);
    }
    for (size_t i = 0; i < n; i++)
        fix(&b, i * rec + 2 * sizeof(void *));
    *read = *total = (uint32_t)n;
    free(members);
    free(name);
    *buffer = b.block;
    return NERR_Success;
}
