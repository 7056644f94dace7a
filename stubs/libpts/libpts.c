/*
 * Stand-in for the device firmware library libpts.dll of the Elvifen P5 ("Luisa") ventilator:
 * exactly the functions that the P5 plug-in calls, with the layouts of its C# signatures
 * (bool returns as int). Buffer functions write a NUL-terminated string when it fits and
 * return the length it needs, NUL included.
 *
 * A year file is an SQLite database (times 'YYYY-MM-DDTHH:MM:SS', days 'YYYY-MM-DD'):
 *   therapy(program, begin, duration, hft)   a therapy session; duration in seconds, hft 0 or 1
 *   statistic(day, program, id, value, hft)  a day's value of a statistic id (GALSAREN StatisticId)
 *   events(id, type, state, time)            a respiratory event's start or end (state 'start'|'end')
 *   alarms(id, type, begin, end)             an alarm
 *   config(time, json)                       a parameter set stored by the device
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sqlite3.h>

typedef struct { unsigned year, month, day, hour, minute, second; } DateTime;

typedef struct {
    sqlite3 *db;
    int product;                /* DeviceProductType */
} Handle;

void *createHandle(void)
{
    return calloc(1, sizeof(Handle));
}

void freeHandle(Handle *h)
{
    if (!h) return;
    sqlite3_close(h->db);
    free(h);
}

/* Loads the year file's database from memory; false when the bytes are not an SQLite database. */
int loadDb(Handle *h, const unsigned char *buffer, int size)
{
    sqlite3_close(h->db);
    h->db = NULL;
    unsigned char *copy = sqlite3_malloc(size);
    if (sqlite3_open(":memory:", &h->db) != SQLITE_OK || !copy) return 0;
    memcpy(copy, buffer, size);
    if (sqlite3_deserialize(h->db, "main", copy, size, size,
            SQLITE_DESERIALIZE_FREEONCLOSE | SQLITE_DESERIALIZE_RESIZEABLE) != SQLITE_OK
        || sqlite3_exec(h->db, "SELECT count(*) FROM sqlite_master", NULL, NULL, NULL) != SQLITE_OK) {
        sqlite3_close(h->db);
        h->db = NULL;
        return 0;
    }
    return 1;
}

/* Prepares sql with the text arguments; NULL when there is no database or the sql fails. */
static sqlite3_stmt *query(Handle *h, const char *sql, int count, const char **args)
{
    sqlite3_stmt *stmt = NULL;
    if (!h || !h->db || sqlite3_prepare_v2(h->db, sql, -1, &stmt, NULL) != SQLITE_OK) return NULL;
    for (int i = 0; i < count; i++) sqlite3_bind_text(stmt, i + 1, args[i], -1, SQLITE_TRANSIENT);
    return stmt;
}

static int parseDateTime(const unsigned char *text, DateTime *dt)
{
    return text && sscanf((const char *)text, "%u-%u-%u%*c%u:%u:%u",
        &dt->year, &dt->month, &dt->day, &dt->hour, &dt->minute, &dt->second) == 6;
}

/* First begin and last end of the therapy sessions. */
int statistic_recordingPeriod(Handle *h, DateTime *start, DateTime *end)
{
    sqlite3_stmt *stmt = query(h, "SELECT min(begin), "
        "max(strftime('%Y-%m-%dT%H:%M:%S', begin, '+' || duration || ' seconds')) FROM therapy", 0, NULL);
    int ok = stmt && sqlite3_step(stmt) == SQLITE_ROW
        && parseDateTime(sqlite3_column_text(stmt, 0), start)
        && parseDateTime(sqlite3_column_text(stmt, 1), end);
    sqlite3_finalize(stmt);
    return ok;
}

int config_deviceProductType(Handle *h)
{
    return h->product;
}

void config_setDeviceProductType(Handle *h, int product)
{
    h->product = product;
}
