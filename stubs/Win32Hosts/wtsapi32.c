/* Stands in for wtsapi32.dll (terminal server sessions) on this machine: a session is a Unix
   session (the processes sharing a session id); the one listed, as active, is the caller's own.
   Logging a session off sends SIGTERM to each of its processes, the caller last. Only this
   machine's name (or none) opens a server. */
#include <ctype.h>
#include <dirent.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/types.h>
#include <unistd.h>

typedef struct {
    int sessionId;
    char *winStationName;
    int state; /* 0: WTSActive */
} WTS_SESSION_INFO;

void *WTSOpenServer(const char *name)
{
    char host[256] = "";
    gethostname(host, sizeof host - 1);
    if (name == NULL || *name == 0 || strcasecmp(name, host) == 0 || strcmp(name, ".") == 0)
        return (void *)1;
    return NULL;
}

void WTSCloseServer(void *server)
{
}

int WTSEnumerateSessions(void *server, uint32_t reserved, uint32_t version, WTS_SESSION_INFO **sessions, uint32_t *count)
{
    WTS_SESSION_INFO *info;
    const char *display = getenv("DISPLAY");
    *sessions = NULL;
    *count = 0;
    if (server == NULL)
        return 0;
    info = calloc(1, sizeof *info + 64);
    info->sessionId = (int)getsid(0);
    info->winStationName = (char *)(info + 1);
    snprintf(info->winStationName, 64, "%s", display ? display : "Console");
    info->state = 0;
    *sessions = info;
    *count = 1;
    return 1;
}

void WTSFreeMemory(void *memory)
{
    free(memory);
}

/* The session id of a process, from /proc/<pid>/stat (the field after the process group). */
static pid_t session_of(pid_t pid)
{
    char path[64], line[1024], *p;
    int sid = -1;
    FILE *f;
    snprintf(path, sizeof path, "/proc/%d/stat", (int)pid);
    if ((f = fopen(path, "r")) == NULL)
        return -1;
    if (fgets(line, sizeof line, f) != NULL && (p = strrchr(line, ')')) != NULL)
        sscanf(p + 2, "%*c %*d %*d %d", &sid);
    fclose(f);
    return sid;
}

int WTSLogoffSession(void *server, int sessionId, int wait)
{
    DIR *proc;
    struct dirent *entry;
    pid_t self = getpid();
    int found = 0;
    if (server == NULL || sessionId <= 0 || (proc = opendir("/proc")) == NULL)
        return 0;
    while ((entry = readdir(proc)) != NULL) {
        pid_t pid;
        if (!isdigit((unsigned char)entry->d_name[0]))
            continue;
        pid = (pid_t)atoi(entry->d_name);
        if (pid != self && session_of(pid) == sessionId && kill(pid, SIGTERM) == 0)
            found = 1;
    }
    closedir(proc);
    if (getsid(0) == sessionId)
        return kill(self, SIGTERM) == 0;
    return found;
}
