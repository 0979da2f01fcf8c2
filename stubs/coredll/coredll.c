/*
 * Stand-in for the Windows CE system library coredll.dll, which the project calls through
 * DllImport. Built as libcoredll.so and mapped by <dllmap> in each calling assembly's .config.
 * Named kernel objects must work across processes, as on the device: a named mutex exists while
 * any process holds a handle to it (a shared file lock), and a named event lives in POSIX shared
 * memory with a process-shared mutex and condition. Strings arrive as UTF-8 (the DllImports use
 * the default character set).
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>
#include "coredll.h"

#define ERROR_ALREADY_EXISTS 183
#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 0x102
#define WAIT_FAILED 0xFFFFFFFF
#define INFINITE 0xFFFFFFFF
#define EVENT_RESET 2
#define EVENT_SET 3


/* ---- names: one lock file per named object, under the runtime folder ---- */

static void object_path(char *out, size_t size, const char *kind, const char *name)
{
    const char *dir = getenv("XDG_RUNTIME_DIR");
    char safe[200];
    size_t i;
    for (i = 0; name[i] && i < sizeof(safe) - 1; i++)
        safe[i] = (name[i] == '/' || name[i] == '\\') ? '_' : name[i];
    safe[i] = 0;
    snprintf(out, size, "%s/coredll-%u-%s-%s", dir && *dir ? dir : "/tmp", (unsigned)getuid(), kind, safe);
}

/* Opens the lock file of a name. Returns the descriptor; *first is set when no other handle to
 * the name was open anywhere: the file is then held exclusively until the caller has laid out the
 * object and calls share_name. Otherwise it is held shared at once. */
static int hold_name(const char *kind, const char *name, int *first)
{
    char path[512];
    int fd;
    object_path(path, sizeof(path), kind, name);
    fd = open(path, O_RDWR | O_CREAT | O_CLOEXEC, 0600);
    if (fd < 0)
        return -1;
    *first = flock(fd, LOCK_EX | LOCK_NB) == 0;
    if (!*first)
        flock(fd, LOCK_SH);
    return fd;
}

static void share_name(int fd, int first)
{
    if (first && fd >= 0)
        flock(fd, LOCK_SH);
}

/* ---- mutex ---- */

typedef struct {
    object base;
    int fd;
} mutex_object;

static uint32_t mutex_wait(object *self, uint32_t ms) { (void)self; (void)ms; return WAIT_OBJECT_0; }

static void mutex_close(object *self)
{
    mutex_object *m = (mutex_object *)self;
    if (m->fd >= 0)
        close(m->fd);
    free(m);
}

void *CreateMutex(void *attributes, int initialOwner, const char *name)
{
    mutex_object *m = calloc(1, sizeof(*m));
    int first = 1;
    (void)attributes; (void)initialOwner;
    m->base.wait = mutex_wait;
    m->base.close = mutex_close;
    m->fd = -1;
    if (name && *name)
        m->fd = hold_name("mutex", name, &first);
    share_name(m->fd, first);
    errno = first ? 0 : ERROR_ALREADY_EXISTS;
    return m;
}

int ReleaseMutex(void *handle) { return handle != NULL; }

/* ---- event ---- */

typedef struct {
    pthread_mutex_t lock;
    pthread_cond_t changed;
    int signaled;
    int manual_reset;
} event_state;

typedef struct {
    object base;
    event_state *state;
    int fd;
} event_object;

static void lock_state(event_state *s)
{
    if (pthread_mutex_lock(&s->lock) == EOWNERDEAD)
        pthread_mutex_consistent(&s->lock);
}

static uint32_t event_wait(object *self, uint32_t ms)
{
    event_state *s = ((event_object *)self)->state;
    struct timespec until;
    int rc = 0;
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_sec += ms / 1000;
    until.tv_nsec += (long)(ms % 1000) * 1000000L;
    if (until.tv_nsec >= 1000000000L) {
        until.tv_sec++;
        until.tv_nsec -= 1000000000L;
    }
    lock_state(s);
    while (!s->signaled && rc != ETIMEDOUT) {
        if (ms == INFINITE)
            rc = pthread_cond_wait(&s->changed, &s->lock);
        else
            rc = pthread_cond_timedwait(&s->changed, &s->lock, &until);
        if (rc == EOWNERDEAD)
            pthread_mutex_consistent(&s->lock);
    }
    if (!s->signaled) {
        pthread_mutex_unlock(&s->lock);
        return WAIT_TIMEOUT;
    }
    if (s->signaled && !s->manual_reset)
        s->signaled = 0;
    pthread_mutex_unlock(&s->lock);
    return WAIT_OBJECT_0;
}

static void event_close(object *self)
{
    event_object *e = (event_object *)self;
    munmap(e->state, sizeof(event_state));
    if (e->fd >= 0)
        close(e->fd);
    free(e);
}

static void init_state(event_state *s, int manualReset, int initialState)
{
    pthread_mutexattr_t ma;
    pthread_condattr_t ca;
    pthread_mutexattr_init(&ma);
    pthread_mutexattr_setpshared(&ma, PTHREAD_PROCESS_SHARED);
    pthread_mutexattr_setrobust(&ma, PTHREAD_MUTEX_ROBUST);
    pthread_mutex_init(&s->lock, &ma);
    pthread_condattr_init(&ca);
    pthread_condattr_setpshared(&ca, PTHREAD_PROCESS_SHARED);
    pthread_cond_init(&s->changed, &ca);
    s->signaled = initialState != 0;
    s->manual_reset = manualReset != 0;
}

void *CreateEvent(void *attributes, int manualReset, int initialState, const char *name)
{
    event_object *e = calloc(1, sizeof(*e));
    int first = 1;
    (void)attributes;
    e->base.wait = event_wait;
    e->base.close = event_close;
    e->fd = -1;
    if (name && *name) {
        /* The lock file is also the shared memory: while any handle is open its lock is held
         * shared; the first opener finds no holder and lays the state out anew. */
        e->fd = hold_name("event", name, &first);
        if (e->fd < 0 || ftruncate(e->fd, sizeof(event_state)) != 0) {
            free(e);
            return NULL;
        }
        e->state = mmap(NULL, sizeof(event_state), PROT_READ | PROT_WRITE, MAP_SHARED, e->fd, 0);
    } else {
        e->state = mmap(NULL, sizeof(event_state), PROT_READ | PROT_WRITE, MAP_SHARED | MAP_ANONYMOUS, -1, 0);
    }
    if (first)
        init_state(e->state, manualReset, initialState);
    share_name(e->fd, first);
    errno = first ? 0 : ERROR_ALREADY_EXISTS;
    return e;
}

int EventModify(void *handle, uint32_t function)
{
    event_state *s;
    if (!handle)
        return 0;
    s = ((event_object *)handle)->state;
    lock_state(s);
    if (function == EVENT_SET)
        s->signaled = 1;
    else if (function == EVENT_RESET)
        s->signaled = 0;
    pthread_cond_broadcast(&s->changed);
    pthread_mutex_unlock(&s->lock);
    return 1;
}

/* ---- handles ---- */

uint32_t WaitForSingleObject(void *handle, uint32_t ms)
{
    object *o = handle;
    return o ? o->wait(o, ms) : WAIT_FAILED;
}

int CloseHandle(void *handle)
{
    object *o = handle;
    if (!o)
        return 0;
    o->close(o);
    return 1;
}

/* ---- shell folders ---- */

int SHGetSpecialFolderPath(void *owner, char *path, int folder, int create)
{
    char name[32];
    const char *value;
    (void)owner;
    snprintf(name, sizeof(name), "COREDLL_CSIDL_%d", folder);
    value = getenv(name);
    if (!value || !*value)
        value = folder == 38 ? "/opt" : getenv("HOME");
    if (!value)
        return 0;
    if (create)
        mkdir(value, 0700);
    strcpy(path, value);
    return 1;
}
