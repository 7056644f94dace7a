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
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sqlite3.h>

typedef struct { unsigned year, month, day, hour, minute, second; } DateTime;

enum { Invalid, Bool, Float, Double, Int32, String, UInt32 };    /* ResultVariantType */

typedef struct {
    int type, unit;
    float f;
    double d;
    uint8_t b;
    int i;
    unsigned u;
    char s[32];
} ResultVariant;

typedef struct {
    sqlite3 *db;
    int product;                /* DeviceProductType */
    char start[20], end[20];    /* selected period [start, end), "" when open */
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

/* Prepares sql with its arguments, typed by the letters of types: s text, i int, l long long.
   NULL when there is no database or the sql fails. */
static sqlite3_stmt *query(Handle *h, const char *sql, const char *types, ...)
{
    sqlite3_stmt *stmt = NULL;
    if (!h || !h->db || sqlite3_prepare_v2(h->db, sql, -1, &stmt, NULL) != SQLITE_OK) return NULL;
    va_list args;
    va_start(args, types);
    for (int i = 0; types[i]; i++) {
        if (types[i] == 's') sqlite3_bind_text(stmt, i + 1, va_arg(args, const char *), -1, SQLITE_TRANSIENT);
        else if (types[i] == 'l') sqlite3_bind_int64(stmt, i + 1, va_arg(args, long long));
        else sqlite3_bind_int(stmt, i + 1, va_arg(args, int));
    }
    va_end(args);
    return stmt;
}

/* Copies the text to the buffer when it fits; returns the length it needs, 0 when there is none. */
static int copyText(const char *text, char *buffer, int size)
{
    int needed = text ? (int)strlen(text) + 1 : 0;
    if (needed && needed <= size) memcpy(buffer, text, needed);
    return needed;
}

/* Writes the first column of the statement's first row to the buffer, as copyText. */
static int writeFirst(sqlite3_stmt *stmt, char *buffer, int size)
{
    int needed = stmt && sqlite3_step(stmt) == SQLITE_ROW
        ? copyText((const char *)sqlite3_column_text(stmt, 0), buffer, size) : 0;
    sqlite3_finalize(stmt);
    return needed;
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
        "max(strftime('%Y-%m-%dT%H:%M:%S', begin, '+' || duration || ' seconds')) FROM therapy", "");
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

static void formatDateTime(const DateTime *dt, char *text)
{
    snprintf(text, 20, "%04u-%02u-%02uT%02u:%02u:%02u", dt->year % 10000, dt->month % 100, dt->day % 100,
        dt->hour % 100, dt->minute % 100, dt->second % 100);
}

/* Selects the period [start, end) for the next calculations; NULL leaves that side open. */
void statistic_selectPeriod(Handle *h, const DateTime *start, const DateTime *end)
{
    h->start[0] = h->end[0] = 0;
    if (start) formatDateTime(start, h->start);
    if (end) formatDateTime(end, h->end);
}

/* Conditions on the selected period (parameters 1 and 2), the program (3, 0 = all)
   and the calculation option (4: 1 = without HFT, 2 = HFT only). */
#define SELECTED_SESSION "(?1 = '' OR begin >= ?1) AND (?2 = '' OR begin < ?2)"
#define SELECTED_DAY "(?1 = '' OR day >= substr(?1, 1, 10)) AND (?2 = '' OR day < substr(?2, 1, 10))"
#define PROGRAM_AND_OPTION "(?3 = 0 OR program = ?3) AND (?4 = 0 OR hft = ?4 - 1)"
/* Minutes of therapy of a day: the sessions that begin on that day. */
#define DAY_MINUTES(day) "(SELECT coalesce(sum(duration), 0) / 60 FROM therapy WHERE date(begin) = " day ")"

/* Mean of the id's day values in the selection; with a threshold, only of the days whose therapy
   reaches threshold minutes. False when there is no such value. */
int statistic_value(Handle *h, int id, int program, unsigned option, unsigned threshold, ResultVariant *result)
{
    sqlite3_stmt *stmt = query(h, "SELECT avg(value) FROM statistic WHERE " SELECTED_DAY " AND " PROGRAM_AND_OPTION
        " AND id = ?5 AND (?6 = 0 OR " DAY_MINUTES("day") " >= ?6)", "ssiiii",
        h->start, h->end, program, (int)option, id, (int)threshold);
    int ok = stmt && sqlite3_step(stmt) == SQLITE_ROW && sqlite3_column_type(stmt, 0) != SQLITE_NULL;
    if (ok) {
        memset(result, 0, sizeof *result);
        result->type = Double;
        result->d = sqlite3_column_double(stmt, 0);
    }
    sqlite3_finalize(stmt);
    return ok;
}

/* JSON array of the selection's days on which the id's value is at least threshold. */
int statistic_usageDays(Handle *h, int id, int program, unsigned option, unsigned threshold, char *buffer, int size)
{
    return writeFirst(query(h, "SELECT json_group_array(day) FROM (SELECT DISTINCT day FROM statistic WHERE "
        SELECTED_DAY " AND " PROGRAM_AND_OPTION " AND id = ?5 AND value >= ?6 ORDER BY day)", "ssiiii",
        h->start, h->end, program, (int)option, id, (int)threshold), buffer, size);
}

/* JSON array of the selection's sessions: [{"program":1,"begin":"…","duration":3600}]. */
int statistic_therapyPeriods(Handle *h, char *buffer, int size)
{
    return writeFirst(query(h, "SELECT json_group_array(json_object('program', program, 'begin', begin, "
        "'duration', duration)) FROM (SELECT * FROM therapy WHERE " SELECTED_SESSION " ORDER BY begin)", "ss",
        h->start, h->end), buffer, size);
}

/* The first of the periods of days consecutive days with most days reaching threshold minutes of therapy
   (of the calculation option's sessions); 0 when the recording is shorter than days. */
int statistic_bestCompliancePeriod(Handle *h, int days, unsigned option, unsigned threshold,
    DateTime *start, DateTime *end)
{
    if (days < 1) return 0;
    sqlite3_stmt *stmt = query(h,
        "WITH RECURSIVE d(day) AS (SELECT date(min(begin)) FROM therapy UNION ALL "
        "  SELECT date(day, '+1 day') FROM d WHERE day < (SELECT date(max(begin)) FROM therapy)), "
        "m(day, ok) AS (SELECT day, (SELECT coalesce(sum(duration), 0) / 60 FROM therapy "
        "  WHERE date(begin) = d.day AND (?2 = 0 OR hft = ?2 - 1)) >= ?3 FROM d), "
        "p(first, last) AS (SELECT day, date(day, '+' || (?1 - 1) || ' days') FROM m) "
        "SELECT first || 'T00:00:00', last || 'T00:00:00' FROM p WHERE last <= (SELECT max(day) FROM m) "
        "ORDER BY (SELECT sum(ok) FROM m WHERE day BETWEEN first AND last) DESC, first LIMIT 1",
        "iii", days, (int)option, (int)threshold);
    int ok = stmt && sqlite3_step(stmt) == SQLITE_ROW
        && parseDateTime(sqlite3_column_text(stmt, 0), start)
        && parseDateTime(sqlite3_column_text(stmt, 1), end);
    sqlite3_finalize(stmt);
    return ok;
}

/* JSON of the newest parameter set that the device stored. */
int statistic_config(Handle *h, int product, char *buffer, int size)
{
    return writeFirst(query(h, "SELECT json FROM config ORDER BY time DESC LIMIT 1", ""), buffer, size);
}

/* The window [timepoint, timepoint + duration), given in nanoseconds since 1970-01-01, as parameters 1 and 2. */
#define WINDOW(column) column " >= strftime('%Y-%m-%dT%H:%M:%S', ?1 / 1000000000, 'unixepoch') AND " \
    column " < strftime('%Y-%m-%dT%H:%M:%S', (?1 + ?2) / 1000000000, 'unixepoch')"

/* {"events":[{"id":1,"type":"Apnea","state":"start","time":"…"}]}: the starts and ends in the window. */
int history_events(Handle *h, long long timepoint, long long duration, char *buffer, int size)
{
    return writeFirst(query(h, "SELECT json_object('events', json_group_array(json_object('id', id, 'type', type, "
        "'state', state, 'time', time))) FROM (SELECT * FROM events WHERE " WINDOW("time") " ORDER BY time)", "ll",
        timepoint, duration), buffer, size);
}

/* {"alarms":[{"id":1,"type":"…","begin":"…","end":"…"}]}: the alarms that begin in the window. */
int history_alarms(Handle *h, long long timepoint, long long duration, char *buffer, int size)
{
    return writeFirst(query(h, "SELECT json_object('alarms', json_group_array(json_object('id', id, 'type', type, "
        "'begin', begin, 'end', end))) FROM (SELECT * FROM alarms WHERE " WINDOW("begin") " ORDER BY begin)", "ll",
        timepoint, duration), buffer, size);
}
