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
 *
 * A handle also holds the device's parameters: a plain table of some of the P5's parameters, each with
 * its type, unit and values by index, kept per program (four programs, only the first enabled at first)
 * or once for the device. The exchange format is JSON: device product type, active program and every value.
 */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <math.h>
#include <string.h>
#include <sqlite3.h>
#include <cjson/cJSON.h>

typedef struct { unsigned year, month, day, hour, minute, second; } DateTime;

enum { Invalid, Bool, Float, Double, Int32, String, UInt32,      /* ResultVariantType */
    ExpRamp = 103, HoseSystem, InspRamp, Language, PatientType, PressureUnit, RateVtc, TherapyMode = 112, TimeFormat };
enum { ValueInvalid, ValueValid, ValueInvalidIndex };            /* ValueFlags */
enum { SpecialNone, SpecialOn, SpecialOff };                     /* SpecialValue */
enum { NoUnit, Pressure, LitrePerMinute = 5, Seconds, Percent = 14, Bpm, Minutes };  /* P5ParameterUnit */

typedef struct { uint8_t major, minor; uint16_t patch; } Version;

/* A parameter: its values are first + step * index, index < count; off is the index of the special
   value Off, or -1. A String parameter has one value, the text kept per program. */
typedef struct {
    const char *name;
    int type, unit, perProgram;
    double first, step;
    int count, defaultIndex, off;
} Parameter;

enum { ActiveProgram, ProgramEnabled, ProgramName, Programs = 4 };
static const Parameter Parameters[] = {
    { "activeProgram", Int32, NoUnit, 0, 0, 1, Programs, 0, -1 },
    { "programEnabled", Bool, NoUnit, 1, 0, 1, 2, 0, -1 },
    { "programName", String, NoUnit, 1, 0, 1, 1, 0, -1 },
    { "therapyMode", TherapyMode, NoUnit, 1, 0, 1, 5, 3, -1 },
    { "cpap", Float, Pressure, 1, 4, 0.5, 33, 6, -1 },
    { "ipap", Float, Pressure, 1, 4, 0.5, 53, 28, -1 },
    { "epap", Float, Pressure, 1, 4, 0.5, 33, 2, -1 },
    { "frequency", Int32, Bpm, 1, 5, 1, 36, 10, -1 },
    { "ti", Float, Seconds, 1, 0.3, 0.1, 28, 7, -1 },
    { "targetFlowHft", Float, LitrePerMinute, 1, 5, 1, 56, 15, -1 },
    { "alarmLimitApnea", Int32, Seconds, 1, 0, 5, 13, 4, 0 },
    { "expRamp", ExpRamp, NoUnit, 1, 0, 1, 4, 1, -1 },
    { "inspRamp", InspRamp, NoUnit, 1, 0, 1, 4, 1, -1 },
    { "rateVtc", RateVtc, NoUnit, 1, 0, 1, 4, 0, -1 },
    { "vtcEnabled", Bool, NoUnit, 1, 0, 1, 2, 0, -1 },
    { "softStartEnabled", Bool, NoUnit, 1, 0, 1, 2, 0, -1 },
    { "softStartTime", UInt32, Minutes, 1, 5, 5, 9, 1, -1 },
    { "audioLevelAlarm", UInt32, Percent, 0, 20, 10, 9, 4, -1 },
    { "hoseSystem", HoseSystem, NoUnit, 0, 0, 1, 3, 0, -1 },
    { "patientType", PatientType, NoUnit, 0, 0, 1, 2, 0, -1 },
    { "pressureUnit", PressureUnit, NoUnit, 0, 0, 1, 3, 1, -1 },
    { "guiLanguagePrimary", Language, NoUnit, 0, 0, 1, 27, 5, -1 },
    { "guiTimeFormat", TimeFormat, NoUnit, 0, 0, 1, 2, 1, -1 },
};
enum { ParameterCount = sizeof Parameters / sizeof *Parameters };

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
    int active, view;           /* active program; program shown, -1 for the active one */
    int index[ParameterCount][Programs];
    char names[Programs][32];
} Handle;

void *createHandle(void)
{
    Handle *h = calloc(1, sizeof(Handle));
    h->view = -1;
    for (int p = 0; p < ParameterCount; p++)
        for (int program = 0; program < Programs; program++) h->index[p][program] = Parameters[p].defaultIndex;
    for (int program = 0; program < Programs; program++) snprintf(h->names[program], 32, "Program %d", program + 1);
    h->index[ProgramEnabled][0] = 1;
    return h;
}

Version version(void)
{
    return (Version){ 0, 1, 0 };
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
    unsigned char *copy = NULL;
    int ok = sqlite3_open(":memory:", &h->db) == SQLITE_OK && size > 0 && (copy = sqlite3_malloc(size)) != NULL;
    if (ok) memcpy(copy, buffer, size);
    /* The database frees the copy on close, also when the bytes are not a database. */
    ok = ok && sqlite3_deserialize(h->db, "main", copy, size, size,
            SQLITE_DESERIALIZE_FREEONCLOSE | SQLITE_DESERIALIZE_RESIZEABLE) == SQLITE_OK
        && sqlite3_exec(h->db, "SELECT count(*) FROM sqlite_master", NULL, NULL, NULL) == SQLITE_OK;
    if (!ok) {
        sqlite3_close(h->db);
        h->db = NULL;
    }
    return ok;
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

/* Calendar-day boundaries of the recording: 00:00 of the first session's begin day, and 00:00 of the day
   after the last session's begin day (an exclusive end, which the plug-in maps to therapy days). */
int statistic_recordingPeriod(Handle *h, DateTime *start, DateTime *end)
{
    sqlite3_stmt *stmt = query(h, "SELECT date(min(begin)) || 'T00:00:00', "
        "date(max(begin), '+1 day') || 'T00:00:00' FROM therapy", "");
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
/* Minutes of therapy of a day: the sessions that begin on that day (and meet the further condition). */
#define DAY_MINUTES(day, condition) \
    "(SELECT coalesce(sum(duration), 0) / 60 FROM therapy WHERE date(begin) = " day condition ")"

/* Mean of the id's day values in the selection; with a threshold, only of the days whose therapy
   reaches threshold minutes. False when there is no such value. */
int statistic_value(Handle *h, int id, int program, unsigned option, unsigned threshold, ResultVariant *result)
{
    sqlite3_stmt *stmt = query(h, "SELECT avg(value) FROM statistic WHERE " SELECTED_DAY " AND " PROGRAM_AND_OPTION
        " AND id = ?5 AND (?6 = 0 OR " DAY_MINUTES("day", "") " >= ?6)", "ssiiii",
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
        "m(day, ok) AS (SELECT day, " DAY_MINUTES("d.day", " AND (?2 = 0 OR hft = ?2 - 1)") " >= ?3 FROM d), "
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

static int find(const char *name)
{
    for (int p = 0; name && p < ParameterCount; p++)
        if (!strcmp(Parameters[p].name, name)) return p;
    return -1;
}

/* The program whose values a parameter shows: the viewed one, or 0 for a device parameter. */
static int programOf(Handle *h, int p)
{
    return Parameters[p].perProgram ? (h->view < 0 ? h->active : h->view) : 0;
}

static int *indexOf(Handle *h, int p)
{
    return p == ActiveProgram ? &h->active : &h->index[p][programOf(h, p)];
}

static double valueOf(const Parameter *parameter, int index)
{
    return parameter->first + parameter->step * index;
}

/* The index of the parameter's value that result holds, or -1. */
static int indexOfValue(const Parameter *parameter, const ResultVariant *result)
{
    double value = result->type == Float ? result->f : result->type == Double ? result->d
        : result->type == Bool ? result->b : result->type == UInt32 ? result->u : result->i;
    int index = (int)lround((value - parameter->first) / parameter->step);
    return index >= 0 && index < parameter->count && fabs(valueOf(parameter, index) - value) < parameter->step / 1000
        ? index : -1;
}

int config_parameterIds(char *buffer, int size)
{
    char ids[1024] = "";
    for (int p = 0; p < ParameterCount; p++) {
        if (p) strcat(ids, ",");
        strcat(ids, Parameters[p].name);
    }
    return copyText(ids, buffer, size);
}

void config_viewProgram(Handle *h, int program)
{
    if (program >= 0 && program < Programs) h->view = program;
}

void config_viewActiveProgram(Handle *h)
{
    h->view = -1;
}

int config_isAvailable(Handle *h, const char *id)
{
    return find(id) >= 0;
}

int config_isEnabled(Handle *h, const char *id)
{
    return find(id) >= 0;
}

int config_unit(Handle *h, const char *id)
{
    int p = find(id);
    return p < 0 ? NoUnit : Parameters[p].unit;
}

int config_indexCount(Handle *h, const char *id)
{
    int p = find(id);
    return p < 0 ? 0 : Parameters[p].count;
}

int config_index(Handle *h, const char *id)
{
    int p = find(id);
    return p < 0 ? -1 : *indexOf(h, p);
}

int config_stateOfIndex(Handle *h, const char *id, int index)
{
    int p = find(id);
    return p < 0 ? ValueInvalid : index >= 0 && index < Parameters[p].count ? ValueValid : ValueInvalidIndex;
}

/* Sets the index; the active program only to an enabled program. */
int config_setIndex(Handle *h, const char *id, int index)
{
    int p = find(id);
    if (p < 0 || index < 0 || index >= Parameters[p].count) return 0;
    if (p == ActiveProgram && !h->index[ProgramEnabled][index]) return 0;
    *indexOf(h, p) = index;
    return 1;
}

int config_valueOfIndex(Handle *h, const char *id, int index, ResultVariant *result)
{
    int p = find(id);
    if (p < 0 || index < 0 || index >= Parameters[p].count) return 0;
    const Parameter *parameter = &Parameters[p];
    double value = valueOf(parameter, index);
    memset(result, 0, sizeof *result);
    result->type = parameter->type;
    result->unit = parameter->unit;
    if (parameter->type == Float) result->f = (float)value;
    else if (parameter->type == Bool) result->b = (uint8_t)value;
    else if (parameter->type == String) snprintf(result->s, sizeof result->s, "%s", h->names[programOf(h, p)]);
    else {
        result->i = (int)value;
        result->u = (unsigned)value;
    }
    return 1;
}

int config_value(Handle *h, const char *id, ResultVariant *result)
{
    int p = find(id);
    return p >= 0 && config_valueOfIndex(h, id, *indexOf(h, p), result);
}

/* Sets the index whose value result holds (the text of a String parameter); false if there is none. */
int config_setValue(Handle *h, const char *id, const ResultVariant *result)
{
    int p = find(id);
    if (p >= 0 && Parameters[p].type == String) {
        snprintf(h->names[programOf(h, p)], 32, "%.31s", result->s);
        return 1;
    }
    return p >= 0 && config_setIndex(h, id, indexOfValue(&Parameters[p], result));
}

int config_specialValueFromValue(Handle *h, const char *id, const ResultVariant *value)
{
    int p = find(id);
    return p >= 0 && Parameters[p].off >= 0 && indexOfValue(&Parameters[p], value) == Parameters[p].off
        ? SpecialOff : SpecialNone;
}

/* {"deviceProductType":1,"activeProgram":0,"values":{"ipap":[18,18,18,18],"hoseSystem":[0],…}} */
int config_saveToJson(Handle *h, char *buffer, int size)
{
    cJSON *json = cJSON_CreateObject(), *values = cJSON_CreateObject();
    cJSON_AddNumberToObject(json, "deviceProductType", h->product);
    cJSON_AddNumberToObject(json, "activeProgram", h->active);
    cJSON_AddItemToObject(json, "values", values);
    for (int p = ActiveProgram + 1; p < ParameterCount; p++) {
        cJSON *array = cJSON_AddArrayToObject(values, Parameters[p].name);
        for (int program = 0; program < (Parameters[p].perProgram ? Programs : 1); program++)
            cJSON_AddItemToArray(array, p == ProgramName ? cJSON_CreateString(h->names[program])
                : cJSON_CreateNumber(valueOf(&Parameters[p], h->index[p][program])));
    }
    char *text = cJSON_PrintUnformatted(json);
    int needed = copyText(text, buffer, size);
    cJSON_free(text);
    cJSON_Delete(json);
    return needed;
}

/* Loads what config_saveToJson writes; false, and nothing changed, on bad input. */
int config_loadFromJson(Handle *h, const char *buffer, int size)
{
    Handle loaded = *h;
    cJSON *json = cJSON_ParseWithLength(buffer, size);
    cJSON *product = cJSON_GetObjectItem(json, "deviceProductType"), *active = cJSON_GetObjectItem(json, "activeProgram");
    cJSON *values = cJSON_GetObjectItem(json, "values");
    int ok = cJSON_IsNumber(product) && cJSON_IsNumber(active) && cJSON_IsObject(values);
    for (int p = ActiveProgram + 1; ok && p < ParameterCount; p++) {
        cJSON *array = cJSON_GetObjectItem(values, Parameters[p].name);
        int programs = Parameters[p].perProgram ? Programs : 1;
        ok = cJSON_IsArray(array) && cJSON_GetArraySize(array) == programs;
        for (int program = 0; ok && program < programs; program++) {
            cJSON *item = cJSON_GetArrayItem(array, program);
            ResultVariant value = { .type = Double, .d = item->valuedouble };
            if (p == ProgramName) ok = cJSON_IsString(item) && snprintf(loaded.names[program], 32, "%s", item->valuestring) < 32;
            else ok = cJSON_IsNumber(item) && (loaded.index[p][program] = indexOfValue(&Parameters[p], &value)) >= 0;
        }
    }
    ok = ok && active->valueint >= 0 && active->valueint < Programs && loaded.index[ProgramEnabled][active->valueint];
    if (ok) {
        loaded.product = product->valueint;
        loaded.active = active->valueint;
        loaded.view = -1;
        *h = loaded;
    }
    cJSON_Delete(json);
    return ok;
}
