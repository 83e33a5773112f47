/* Stand-in for the Windows session API (wtsapi32, advapi32, userenv, kernel32) that
 * ProcessExtensions.StartProcessAsCurrentUser calls: it answers as a single logged-on session would,
 * and CreateProcessAsUserW starts the named program with the command line's arguments.
 * Built with: gcc -shared -fPIC -o libwinapi.so winapi.c */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/wait.h>

typedef int BOOL;
typedef uint16_t WCHAR;
typedef struct { void *hProcess, *hThread; uint32_t dwProcessId, dwThreadId; } PROCESS_INFORMATION;

static WCHAR empty_environment[2];

uint32_t WTSGetActiveConsoleSessionId(void) { return 1; }
BOOL WTSQueryUserToken(uint32_t session, void **token) { *token = (void *)(intptr_t)(0x100 + session); return 1; }
BOOL DuplicateTokenEx(void *token, uint32_t access, void *attributes, int level, int type, void **copy) { *copy = token; return 1; }
BOOL CreateEnvironmentBlock(void **environment, void *token, BOOL inherit) { *environment = empty_environment; return 1; }
BOOL DestroyEnvironmentBlock(void *environment) { return 1; }
BOOL CloseHandle(void *handle) { return 1; }

/* UTF-16 to UTF-8 (the caller frees the result). */
static char *utf8(const WCHAR *s)
{
    size_t n = 0, i = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    for (; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 0x3F); *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

/* Splits a command line at blanks outside double quotes, dropping the quotes. */
static char **split(char *line)
{
    size_t count = 0;
    char **argv = calloc(strlen(line) + 2, sizeof(char *)), *out = line;
    for (char *p = line; *p;) {
        while (*p == ' ' || *p == '\t') p++;
        if (!*p) break;
        argv[count++] = out;
        int quoted = 0;
        for (; *p && (quoted || (*p != ' ' && *p != '\t')); p++) {
            if (*p == '"') quoted = !quoted;
            else *out++ = *p;
        }
        if (*p) p++;
        *out++ = 0;
    }
    argv[count] = NULL;
    return argv;
}

BOOL CreateProcessAsUserW(void *token, const WCHAR *application, WCHAR *commandLine, void *processAttributes,
                          void *threadAttributes, BOOL inheritHandles, uint32_t flags, void *environment,
                          const WCHAR *directory, void *startupInfo, PROCESS_INFORMATION *info)
{
    char *program = utf8(application), *line = utf8(commandLine ? commandLine : application);
    char *dir = directory ? utf8(directory) : NULL;
    char **argv = split(line);
    int fds[2];
    pid_t pid = -1;
    if (!argv[0] || pipe(fds) != 0) return 0;
    /* Started through an intermediate child, so the program is not left a zombie of the service. */
    pid_t child = fork();
    if (child == 0) {
        close(fds[0]);
        setsid();
        pid_t grandchild = fork();
        if (grandchild == 0) {
            close(fds[1]);
            if (dir) { if (chdir(dir) != 0) _exit(127); }
            execv(program, argv);
            _exit(127);
        }
        if (write(fds[1], &grandchild, sizeof grandchild) != sizeof grandchild) _exit(1);
        _exit(0);
    }
    close(fds[1]);
    if (child > 0) {
        if (read(fds[0], &pid, sizeof pid) != sizeof pid) pid = -1;
        waitpid(child, NULL, 0);
    }
    close(fds[0]);
    free(program); free(line); free(dir); free(argv);
    if (pid <= 0) return 0;
    memset(info, 0, sizeof *info);
    info->dwProcessId = (uint32_t)pid;
    return 1;
}
