/*
 * Stand-in for coredll.dll's point-to-point message queues and power notifications (CE's
 * CreateMsgQueue, ReadMsgQueue, CloseMsgQueue, RequestPowerNotifications, StopPowerNotifications).
 * A queue is an object of this process that WaitForSingleObject and CloseHandle dispatch on.
 * A resume of the device is signalled from outside by touching the power file
 * ($XDG_RUNTIME_DIR or /tmp)/coredll-<uid>-power-resume: every queue registered for PBT_RESUME
 * then receives one POWER_BROADCAST message per change of the file's modification time.
 * Closing a queue while another thread waits on it wakes that thread with a failure; the small
 * queue record itself is kept, so a late wait on the closed handle fails instead of crashing.
 */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>
#include "coredll.h"

#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 0x102
#define WAIT_FAILED 0xFFFFFFFF
#define INFINITE 0xFFFFFFFF
#define PBT_RESUME 0x2

typedef struct {
    uint32_t size, flags, max_messages, max_message, read_access;
} msgq_options;

typedef struct {
    object base;
    pthread_mutex_t lock;
    pthread_cond_t changed;
    uint32_t max_messages, max_message;
    uint32_t count, head;
    uint32_t *lengths;
    unsigned char *data;          /* max_messages slots of max_message bytes */
    int closed;
    uint32_t power_flags;         /* 0: no power notifications requested */
    struct timespec power_seen;   /* modification time of the power file last delivered */
} msg_queue;

static void power_file(char *out, size_t size)
{
    const char *dir = getenv("XDG_RUNTIME_DIR");
    snprintf(out, size, "%s/coredll-%u-power-resume", dir && *dir ? dir : "/tmp", (unsigned)getuid());
}

static struct timespec power_stamp(void)
{
    char path[512];
    struct stat st;
    struct timespec none = {0, 0};
    power_file(path, sizeof(path));
    return stat(path, &st) == 0 ? st.st_mtim : none;
}

/* Called with the lock held. */
static void put(msg_queue *q, const void *message, uint32_t length)
{
    uint32_t slot;
    if (q->count == q->max_messages)
        return;
    if (length > q->max_message)
        length = q->max_message;
    slot = (q->head + q->count) % q->max_messages;
    memcpy(q->data + (size_t)slot * q->max_message, message, length);
    q->lengths[slot] = length;
    q->count++;
    pthread_cond_broadcast(&q->changed);
}

/* Called with the lock held: queues a resume broadcast when the power file changed. */
static void poll_power(msg_queue *q)
{
    struct timespec now;
    uint32_t broadcast[3] = {PBT_RESUME, 0, 0};   /* POWER_BROADCAST: Message, Flags, Length */
    if (!(q->power_flags & PBT_RESUME))
        return;
    now = power_stamp();
    if (now.tv_sec == q->power_seen.tv_sec && now.tv_nsec == q->power_seen.tv_nsec)
        return;
    q->power_seen = now;
    if (now.tv_sec || now.tv_nsec)
        put(q, broadcast, sizeof(broadcast));
}

/* Waits until a message is queued; the power file is looked at every 50 ms. */
static uint32_t queue_wait_locked(msg_queue *q, uint32_t ms)
{
    struct timespec start, now, slice;
    clock_gettime(CLOCK_MONOTONIC, &start);
    for (;;) {
        long elapsed;
        if (q->closed)
            return WAIT_FAILED;
        poll_power(q);
        if (q->count > 0)
            return WAIT_OBJECT_0;
        clock_gettime(CLOCK_MONOTONIC, &now);
        elapsed = (now.tv_sec - start.tv_sec) * 1000L + (now.tv_nsec - start.tv_nsec) / 1000000L;
        if (ms != INFINITE && elapsed >= (long)ms)
            return WAIT_TIMEOUT;
        clock_gettime(CLOCK_REALTIME, &slice);
        slice.tv_nsec += 50 * 1000000L;
        if (slice.tv_nsec >= 1000000000L) {
            slice.tv_sec++;
            slice.tv_nsec -= 1000000000L;
        }
        pthread_cond_timedwait(&q->changed, &q->lock, &slice);
    }
}

static uint32_t queue_wait(object *self, uint32_t ms)
{
    msg_queue *q = (msg_queue *)self;
    uint32_t rc;
    pthread_mutex_lock(&q->lock);
    rc = queue_wait_locked(q, ms);
    pthread_mutex_unlock(&q->lock);
    return rc;
}

static void queue_close(object *self)
{
    msg_queue *q = (msg_queue *)self;
    pthread_mutex_lock(&q->lock);
    q->closed = 1;
    q->count = 0;
    q->power_flags = 0;
    free(q->lengths);
    free(q->data);
    q->lengths = NULL;
    q->data = NULL;
    pthread_cond_broadcast(&q->changed);
    pthread_mutex_unlock(&q->lock);
}

/* The name is not shared with other processes: each queue belongs to the process that made it. */
void *CreateMsgQueue(const char *name, const msgq_options *options)
{
    msg_queue *q;
    (void)name;
    if (!options || options->max_message == 0)
        return NULL;
    q = calloc(1, sizeof(*q));
    q->base.wait = queue_wait;
    q->base.close = queue_close;
    q->max_messages = options->max_messages ? options->max_messages : 16;
    q->max_message = options->max_message;
    q->lengths = calloc(q->max_messages, sizeof(uint32_t));
    q->data = calloc(q->max_messages, q->max_message);
    pthread_mutex_init(&q->lock, NULL);
    pthread_cond_init(&q->changed, NULL);
    return q;
}

int ReadMsgQueue(void *handle, void *buffer, uint32_t size, uint32_t *read, uint32_t timeout, uint32_t *flags)
{
    msg_queue *q = handle;
    uint32_t length;
    if (!q)
        return 0;
    pthread_mutex_lock(&q->lock);
    if (queue_wait_locked(q, timeout) != WAIT_OBJECT_0) {
        pthread_mutex_unlock(&q->lock);
        return 0;
    }
    length = q->lengths[q->head];
    if (length > size)
        length = size;
    memcpy(buffer, q->data + (size_t)q->head * q->max_message, length);
    q->head = (q->head + 1) % q->max_messages;
    q->count--;
    pthread_mutex_unlock(&q->lock);
    if (read)
        *read = length;
    if (flags)
        *flags = 0;
    return 1;
}

int CloseMsgQueue(void *handle)
{
    object *o = handle;
    if (!o)
        return 0;
    o->close(o);
    return 1;
}

/* Changes of the power file from now on are delivered to the queue. The queue is the handle. */
void *RequestPowerNotifications(void *queue, uint32_t flags)
{
    msg_queue *q = queue;
    if (!q)
        return NULL;
    pthread_mutex_lock(&q->lock);
    q->power_flags = flags;
    q->power_seen = power_stamp();
    pthread_mutex_unlock(&q->lock);
    return q;
}

int StopPowerNotifications(void *handle)
{
    msg_queue *q = handle;
    if (!q)
        return 0;
    pthread_mutex_lock(&q->lock);
    q->power_flags = 0;
    pthread_mutex_unlock(&q->lock);
    return 1;
}
