/*
 * Stand-in for the device's sensor client library SensorShared.dll: the sensors and their readings
 * are replayed from a text file named by the environment variable SENSORSHARED_REPLAY. Built as
 * libSensorShared.so and mapped by <dllmap> in the calling assembly's .config.
 *
 * Replay file: one reading a line, "<sensor type> <timestamp ms> <value> [<value> ...]" (at most
 * four values); the type is a SensorType name (Accelerometer, Range, ...) or its number; blank
 * lines and lines starting with '#' are skipped. A sensor is available when the file holds a
 * reading of its type. Readings are played in file order, paced by their timestamps, from the
 * moment the client's sensor mask turns non-zero; readings of sensors outside the mask are passed
 * over. A sensor's minimum delay is the smallest step between its timestamps (one millisecond when
 * there is none).
 */
#define _GNU_SOURCE
#include <errno.h>
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define SENSOR_COUNT 9
#define HIGH_ACCURACY 3

/* Laid out as the caller's SENSOR_PROPERTIES (one-byte characters). */
typedef struct {
    float maximum_range;
    int32_t min_delay;
    char name[128];
    float power;
    float resolution;
    char vendor[128];
    int32_t version;
    int32_t sensor_type;
    uint32_t mask;
    int32_t index;
    char serial_number[32];
} sensor_properties;

/* Laid out as the caller's SensorEvtData. */
typedef struct {
    uint32_t client_ref;
    int32_t sensor_index;
    int64_t timestamp;
    float values[4];
    int32_t values_count;
    int32_t accuracy;
} sensor_event;

/* The native sensor list, by the indices the caller's sensor index constants name. */
static const struct { const char *name; int type; } sensor_kinds[SENSOR_COUNT] = {
    { "MagneticField", 0x02 }, { "Gyroscope", 0x04 }, { "Accelerometer", 0x01 },
    { "RotationVector", 0x0B }, { "RawMagneticField", 0xF0 }, { "RawGyroscope", 0xF1 },
    { "RawAccelerometer", 0xF2 }, { "Range", 0xF3 }, { "MagneticDip", 0xF4 },
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t once = PTHREAD_ONCE_INIT;
static pthread_cond_t changed;
static sensor_properties props[SENSOR_COUNT];
static int readings_of[SENSOR_COUNT];
static sensor_event *readings;
static size_t reading_count, cursor;
static uint32_t sensor_mask;
static int64_t started;
static int next_client = 1;

static int sensor_index_of(const char *word)
{
    char *end;
    long type = strtol(word, &end, 0);
    int i;
    for (i = 0; i < SENSOR_COUNT; i++)
        if (*end ? strcasecmp(word, sensor_kinds[i].name) == 0 : type == sensor_kinds[i].type)
            return i;
    return -1;
}

static void load_replay(void)
{
    const char *path = getenv("SENSORSHARED_REPLAY");
    int64_t last[SENSOR_COUNT];
    char line[512];
    FILE *f;
    int i;

    free(readings);
    readings = NULL;
    reading_count = cursor = 0;
    memset(props, 0, sizeof(props));
    memset(readings_of, 0, sizeof(readings_of));
    for (i = 0; i < SENSOR_COUNT; i++) {
        snprintf(props[i].name, sizeof(props[i].name), "%s", sensor_kinds[i].name);
        snprintf(props[i].vendor, sizeof(props[i].vendor), "Replay");
        snprintf(props[i].serial_number, sizeof(props[i].serial_number), "REPLAY%d", i);
        props[i].version = 1;
        props[i].sensor_type = sensor_kinds[i].type;
        props[i].mask = 1u << i;
        props[i].index = i;
    }

    f = path && *path ? fopen(path, "r") : NULL;
    while (f && fgets(line, sizeof(line), f)) {
        char *word = strtok(line, " \t\r\n,");
        sensor_event e = { 0 };
        if (!word || *word == '#' || (e.sensor_index = sensor_index_of(word)) < 0)
            continue;
        if (!(word = strtok(NULL, " \t\r\n,")))
            continue;
        e.timestamp = strtoll(word, NULL, 10);
        while (e.values_count < 4 && (word = strtok(NULL, " \t\r\n,")))
            e.values[e.values_count++] = strtof(word, NULL);
        e.accuracy = HIGH_ACCURACY;

        i = e.sensor_index;
        if (readings_of[i] > 0 && e.timestamp > last[i]
            && (props[i].min_delay == 0 || (e.timestamp - last[i]) * 1000 < props[i].min_delay))
            props[i].min_delay = (int32_t)((e.timestamp - last[i]) * 1000);
        last[i] = e.timestamp;
        readings_of[i]++;
        for (int v = 0; v < e.values_count; v++)
            if (fabsf(e.values[v]) > props[i].maximum_range)
                props[i].maximum_range = fabsf(e.values[v]);

        if ((reading_count & (reading_count - 1)) == 0)
            readings = realloc(readings, (reading_count ? reading_count * 2 : 1) * sizeof(*readings));
        readings[reading_count++] = e;
    }
    if (f)
        fclose(f);
    for (i = 0; i < SENSOR_COUNT; i++)
        if (props[i].min_delay == 0)
            props[i].min_delay = 1000;
}

/* Milliseconds from the start of the replay to reading n. */
static int64_t due_ms(size_t n)
{
    return readings[n].timestamp - readings[0].timestamp;
}

static int64_t now_ms(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (int64_t)now.tv_sec * 1000 + now.tv_nsec / 1000000;
}

static void init_once(void)
{
    pthread_condattr_t ca;
    pthread_condattr_init(&ca);
    pthread_condattr_setclock(&ca, CLOCK_MONOTONIC);
    pthread_cond_init(&changed, &ca);
}

/* Passes over readings of sensors outside the mask; returns whether one is left. Holds lock. */
static int next_wanted(void)
{
    while (cursor < reading_count && !(sensor_mask & (1u << readings[cursor].sensor_index)))
        cursor++;
    return sensor_mask != 0 && cursor < reading_count;
}

int ClientInit(void)
{
    pthread_once(&once, init_once);
    pthread_mutex_lock(&lock);
    load_replay();
    sensor_mask = 0;
    int id = next_client++;
    pthread_mutex_unlock(&lock);
    return id;
}

void ClientDeinit(int clientID)
{
    (void)clientID;
    pthread_mutex_lock(&lock);
    sensor_mask = 0;
    pthread_cond_broadcast(&changed);
    pthread_mutex_unlock(&lock);
}

void ClientSetSensorMask(int clientID, uint32_t mask)
{
    (void)clientID;
    pthread_mutex_lock(&lock);
    if (sensor_mask == 0 && mask != 0) {
        cursor = 0;
        started = now_ms();
    }
    sensor_mask = mask;
    pthread_cond_broadcast(&changed);
    pthread_mutex_unlock(&lock);
}

int ClientWaitEventData(uint32_t timeout)
{
    int64_t limit = now_ms() + timeout;
    int ready = 0;

    pthread_mutex_lock(&lock);
    while (!ready && now_ms() < limit) {
        int64_t wake = limit;
        struct timespec until;
        if (next_wanted()) {
            int64_t due = started + due_ms(cursor);
            ready = due <= now_ms();
            if (due < wake)
                wake = due;
        }
        if (ready)
            break;
        until.tv_sec = wake / 1000;
        until.tv_nsec = (wake % 1000) * 1000000;
        pthread_cond_timedwait(&changed, &lock, &until);
    }
    pthread_mutex_unlock(&lock);
    return ready;
}

void *ClientGetNextEventData(int clientID)
{
    sensor_event *e = NULL;
    pthread_mutex_lock(&lock);
    if (next_wanted() && started + due_ms(cursor) <= now_ms()) {
        e = malloc(sizeof(*e));
        *e = readings[cursor++];
        e->client_ref = (uint32_t)clientID;
    }
    pthread_mutex_unlock(&lock);
    return e;
}

void ClientReleaseEventData(void *eventPtr)
{
    free(eventPtr);
}

int ClientGetSensorCount(void)
{
    return SENSOR_COUNT;
}

int ClientIsSensorAvailable(int index)
{
    return index >= 0 && index < SENSOR_COUNT && readings_of[index] > 0;
}

void *ClientGetSensorProperties(int index)
{
    return index >= 0 && index < SENSOR_COUNT ? &props[index] : NULL;
}
