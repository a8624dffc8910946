/*
 * Stand-in for officer_api.dll, the maker's native library that talks to the officer service
 * (which can't be had here). It exports every entry point of eNativeMethods with the declared
 * signature and holds a small service of its own in memory, read by OfficerAPI_Init from the
 * plain text file that the environment variable OFFICER_API_DATA names. Calls that start a
 * request return at once (false or 0 when not started, else true or the request id); all
 * callbacks come later from the library's own worker thread.
 *
 * Data file: one entry a line, fields separated by '|'; blank lines and lines starting with '#'
 * are skipped.
 *   service|<service name>
 *   officer_password|<password>        admin_password|<password>        charger_password|<password>
 *   keys_file|<file name in the keys folder>|<its expected first line>
 *   session_seconds|<session length>   batch_size|<events a statistics callback carries>
 *   user|<e-mail>|<1 internal, 0 external>|<phone>|<device limit>
 *   device|<e-mail>|<device id>|<1 login permitted, 0 blocked>|<name>|<description>
 *   app|<e-mail>|<device id>|<eOsType>|<eAppType>|<last authorization, seconds since 1970 UTC>
 *   event|<event line>
 * An event line is what the statistics callback hands on, read by eMarshaller:
 *   <seconds since 1970 UTC>|<eOfficerAPI_EventId>|<e-mail>|<device id>|<device name>|<eDeviceType>|<OS>|<IP>|<description>
 */
#include <ctype.h>
#include <pthread.h>
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))
#define TEXT 256
#define MAX_USERS 256
#define MAX_DEVICES 16
#define MAX_APPS 8
#define MAX_EVENTS 4096
#define MAX_SESSIONS 16

enum { DISCONNECTED, CONNECTING, CRYPTOCHANNEL_CREATING, CRYPTOCHANNEL_ESTABLISHED, CONNECTED, AUTHORIZATION, AUTHORIZED };
enum { LOGIN_SUCCESS, FAIL_PASSWORD_IS_TOO_SHORT, FAIL_KEYS_FILE_NOT_FOUND, FAIL_KEYS_FILE_INVALID,
       FAIL_INVALID_WEB_PROXY_IP_ADDRESS, FAIL_WRONG_PASSWORD, FAIL_SERVICE_TEMPORARY_NOT_VALID };
enum { ROLES = 3 };

/* Native layouts that eMarshaller reads (OfficerAPI/Structs/Structs.cs). */
typedef struct { int32_t osType; int32_t appType; uint64_t lastAuthDt; } eAppData;
typedef struct { char *deviceInfo; char *deviceName; char *deviceDesc; uint8_t isLoginPermitted; uint32_t appsCount; eAppData *appsData; } eDeviceData;
typedef struct { int32_t isInternal; char *phoneNumber; uint32_t maxDevicesCount; uint32_t devicesCount; eDeviceData *devicesData; } eUserData;
typedef struct eEventList { char *event; struct eEventList *next; } eEventList;

typedef void (*OnConnection)(int32_t state);
typedef void (*OnLogIn)(int32_t userType, int32_t result, uint64_t sessionEnd);
typedef void (*OnExpired)(void);
typedef void (*OnEndChanged)(uint64_t sessionEnd);
typedef void (*OnKick)(const char *address);
typedef void (*OnResult)(int32_t result);
typedef void (*OnRequestResult)(int32_t result, int32_t requestId);
typedef void (*OnUserInfo)(int32_t result, int32_t requestId, eUserData *data);
typedef void (*OnStatistics)(int32_t result, int32_t requestId, intptr_t total, uint8_t isLast, eEventList *list);
typedef void (*OnUsersRegistered)(int32_t result, int32_t requestId, char **emails, int32_t count);

typedef struct {
    char info[TEXT], name[TEXT], desc[TEXT];
    int permitted, appCount;
    eAppData apps[MAX_APPS];
} Device;

typedef struct {
    char email[TEXT], phone[TEXT], password[TEXT];
    int internal, deviceCount;
    uint32_t maxDevices;
    Device devices[MAX_DEVICES];
} User;

typedef struct {
    bool used, loggedIn;
    int role;
    uint64_t end;
    char address[TEXT];
    OnConnection onConnection; OnLogIn onLogIn; OnExpired onExpired; OnEndChanged onEndChanged; OnKick onKick;
    OnResult onOfficerPassword, onAdminPassword; OnRequestResult onUserPassword, onPhone; OnResult onAllLimit;
    OnRequestResult onUserLimit; OnUserInfo onUserInfo; OnRequestResult onPermission, onDelete;
    OnStatistics onStatistics; OnUsersRegistered onUsersRegistered;
} Session;

typedef enum { J_LOGIN, J_LOGOUT, J_OFFICER_PASSWORD, J_ADMIN_PASSWORD, J_USER_PASSWORD, J_PHONE, J_USER_LIMIT, J_ALL_LIMIT,
               J_USERS, J_USER_INFO, J_PERMISSION, J_DELETE, J_STATISTICS, J_END_CHANGED, J_KICK } JobKind;

typedef struct Job {
    JobKind kind;
    int session, requestId, flag;
    char a[TEXT], b[TEXT], c[TEXT];
    uint64_t n1, n2;
    struct Job *next;
} Job;

static char service[TEXT], keysFile[TEXT], keysLine[TEXT], passwords[ROLES][TEXT];
static uint64_t sessionSeconds = 600;
static int batchSize = 100, userCount, eventCount;
static User users[MAX_USERS];
static char *events[MAX_EVENTS];
static Session sessions[MAX_SESSIONS];

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t wake = PTHREAD_COND_INITIALIZER;
static pthread_t worker;
static bool running;
static Job *head, *tail;
static int lastRequestId;

static uint64_t now(void) { return (uint64_t)time(NULL); }

static void copyText(char *to, const char *from, size_t size)
{
    size_t n = size < TEXT - 1 ? size : TEXT - 1;
    memcpy(to, from ? from : "", from ? n : 0);
    to[from ? n : 0] = 0;
}

static User *findUser(const char *email)
{
    for (int i = 0; i < userCount; i++)
        if (strcmp(users[i].email, email) == 0) return &users[i];
    return NULL;
}

static Device *findDevice(User *user, const char *info)
{
    for (int i = 0; user && i < user->deviceCount; i++)
        if (strcmp(user->devices[i].info, info) == 0) return &user->devices[i];
    return NULL;
}

/* Splits line in place at '|' into at most max fields; the last one keeps the rest. */
static int split(char *line, char **fields, int max)
{
    int n = 0;
    fields[n++] = line;
    for (char *p = line; *p && n < max; p++)
        if (*p == '|') { *p = 0; fields[n++] = p + 1; }
    return n;
}

static bool load(const char *path)
{
    FILE *file = path ? fopen(path, "r") : NULL;
    if (!file) return false;
    char line[4 * TEXT], *f[8];
    while (fgets(line, sizeof line, file)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!line[0] || line[0] == '#') continue;
        int n = split(line, f, strncmp(line, "event|", 6) == 0 ? 2 : 8);
#define IS(k, count) (strcmp(f[0], k) == 0 && n >= count)
        if (IS("service", 2)) copyText(service, f[1], strlen(f[1]));
        else if (IS("officer_password", 2)) copyText(passwords[0], f[1], strlen(f[1]));
        else if (IS("admin_password", 2)) copyText(passwords[1], f[1], strlen(f[1]));
        else if (IS("charger_password", 2)) copyText(passwords[2], f[1], strlen(f[1]));
        else if (IS("keys_file", 3)) { copyText(keysFile, f[1], strlen(f[1])); copyText(keysLine, f[2], strlen(f[2])); }
        else if (IS("session_seconds", 2)) sessionSeconds = strtoull(f[1], NULL, 10);
        else if (IS("batch_size", 2)) batchSize = atoi(f[1]) > 0 ? atoi(f[1]) : 1;
        else if (IS("user", 5) && userCount < MAX_USERS) {
            User *u = &users[userCount++];
            memset(u, 0, sizeof *u);
            copyText(u->email, f[1], strlen(f[1]));
            u->internal = atoi(f[2]);
            copyText(u->phone, f[3], strlen(f[3]));
            u->maxDevices = (uint32_t)strtol(f[4], NULL, 10);
        } else if (IS("device", 6)) {
            User *u = findUser(f[1]);
            if (!u || u->deviceCount >= MAX_DEVICES) continue;
            Device *d = &u->devices[u->deviceCount++];
            memset(d, 0, sizeof *d);
            copyText(d->info, f[2], strlen(f[2]));
            d->permitted = atoi(f[3]);
            copyText(d->name, f[4], strlen(f[4]));
            copyText(d->desc, f[5], strlen(f[5]));
        } else if (IS("app", 6)) {
            Device *d = findDevice(findUser(f[1]), f[2]);
            if (!d || d->appCount >= MAX_APPS) continue;
            d->apps[d->appCount++] = (eAppData){ atoi(f[3]), atoi(f[4]), strtoull(f[5], NULL, 10) };
        } else if (IS("event", 2) && eventCount < MAX_EVENTS) events[eventCount++] = strdup(f[1]);
#undef IS
    }
    fclose(file);
    return true;
}

static bool isPhoneNumber(const char *text)
{
    int digits = 0;
    for (const char *p = text; *p; p++) {
        if (isdigit((unsigned char)*p)) digits++;
        else if (!(*p == '+' && p == text) && *p != ' ' && *p != '-') return false;
    }
    return digits >= 4 && digits <= 15;
}

/* Copies a session's state under the lock, so a job works on it while other threads go on. */
static bool snapshot(int id, Session *copy)
{
    pthread_mutex_lock(&lock);
    bool ok = id > 0 && id <= MAX_SESSIONS && sessions[id - 1].used;
    if (ok) *copy = sessions[id - 1];
    pthread_mutex_unlock(&lock);
    return ok;
}

static void login(Job *job, Session *s)
{
    int states[] = { CONNECTING, CRYPTOCHANNEL_CREATING, CRYPTOCHANNEL_ESTABLISHED, CONNECTED, AUTHORIZATION };
    for (int i = 0; i < 5; i++) s->onConnection(states[i]);
    int result = LOGIN_SUCCESS;
    char path[3 * TEXT], first[TEXT] = "";
    snprintf(path, sizeof path, "%s/%s", job->b, keysFile);
    FILE *keys = fopen(path, "r");
    if (keys) {
        if (fgets(first, sizeof first, keys)) first[strcspn(first, "\r\n")] = 0;
        fclose(keys);
    }
    int role = job->flag >= 0 && job->flag < ROLES ? job->flag : 0;
    if (strcmp(job->a, service) != 0) result = FAIL_SERVICE_TEMPORARY_NOT_VALID;
    else if (!keys) result = FAIL_KEYS_FILE_NOT_FOUND;
    else if (strcmp(first, keysLine) != 0) result = FAIL_KEYS_FILE_INVALID;
    else if (strlen(job->c) < 8) result = FAIL_PASSWORD_IS_TOO_SHORT;
    else if (!passwords[role][0] || strcmp(job->c, passwords[role]) != 0) result = FAIL_WRONG_PASSWORD;

    uint64_t end = now() + sessionSeconds;
    Session kicked[MAX_SESSIONS];
    int kickedCount = 0;
    pthread_mutex_lock(&lock);
    Session *own = &sessions[job->session - 1];
    if (result == LOGIN_SUCCESS && own->used) {
        for (int i = 0; i < MAX_SESSIONS; i++) {
            if (&sessions[i] != own && sessions[i].used && sessions[i].loggedIn && sessions[i].role == role) {
                sessions[i].loggedIn = false;
                kicked[kickedCount++] = sessions[i];
            }
        }
        own->loggedIn = true;
        own->role = role;
        own->end = end;
    }
    pthread_mutex_unlock(&lock);
    for (int i = 0; i < kickedCount; i++) kicked[i].onKick(s->address);
    s->onLogIn(role, result, result == LOGIN_SUCCESS ? end : 0);
    s->onConnection(result == LOGIN_SUCCESS ? AUTHORIZED : DISCONNECTED);
}

static void statistics(Job *job, Session *s)
{
    if (job->n2 < job->n1) {
        s->onStatistics(-1, job->requestId, 0, 1, NULL); /* FAIL_BY_CLIENT_INVALID_DATETIME */
        return;
    }
    eEventList *nodes = calloc(eventCount + 1, sizeof *nodes);
    int count = 0;
    for (int i = 0; i < eventCount; i++) {
        uint64_t t = strtoull(events[i], NULL, 10);
        if (t >= job->n1 && t < job->n2) nodes[count++].event = events[i];
    }
    int sent = 0;
    do {
        int size = count - sent < batchSize ? count - sent : batchSize;
        for (int i = 0; i < size; i++) nodes[sent + i].next = i + 1 < size ? &nodes[sent + i + 1] : NULL;
        s->onStatistics(0, job->requestId, count, sent + size == count, size ? &nodes[sent] : NULL);
        sent += size;
    } while (sent < count);
    free(nodes);
}

static void userInfo(Job *job, Session *s)
{
    User *u = findUser(job->a);
    if (!u) {
        s->onUserInfo(1, job->requestId, NULL); /* FAIL_USER_NOT_FOUND */
        return;
    }
    eDeviceData devices[MAX_DEVICES];
    for (int i = 0; i < u->deviceCount; i++) {
        Device *d = &u->devices[i];
        devices[i] = (eDeviceData){ d->info, d->name, d->desc, (uint8_t)(d->permitted != 0), (uint32_t)d->appCount, d->apps };
    }
    eUserData data = { u->internal != 0, u->phone, u->maxDevices, (uint32_t)u->deviceCount, devices };
    s->onUserInfo(0, job->requestId, &data);
}

static void run(Job *job)
{
    Session s;
    if (!snapshot(job->session, &s)) return;
    User *u = findUser(job->a);
    Device *d = findDevice(u, job->b);
    switch (job->kind) {
    case J_LOGIN: login(job, &s); break;
    case J_LOGOUT: s.onConnection(DISCONNECTED); break;
    case J_OFFICER_PASSWORD: copyText(passwords[0], job->a, strlen(job->a)); s.onOfficerPassword(0); break;
    case J_ADMIN_PASSWORD: copyText(passwords[1], job->a, strlen(job->a)); s.onAdminPassword(0); break;
    case J_USER_PASSWORD:
        if (u) copyText(u->password, job->b, strlen(job->b));
        s.onUserPassword(u ? 0 : 1, job->requestId);
        break;
    case J_PHONE: /* 1 FAIL_USER_NOT_FOUND (also for an internal user), 3 FAIL_INVALID_PHONE_NUMBER */
        if (!u || u->internal) { s.onPhone(1, job->requestId); break; }
        if (!isPhoneNumber(job->b)) { s.onPhone(3, job->requestId); break; }
        copyText(u->phone, job->b, strlen(job->b));
        s.onPhone(0, job->requestId);
        break;
    case J_USER_LIMIT:
        if (u) u->maxDevices = (uint32_t)job->n1;
        s.onUserLimit(u ? 0 : 1, job->requestId);
        break;
    case J_ALL_LIMIT:
        for (int i = 0; i < userCount; i++) users[i].maxDevices = (uint32_t)job->n1;
        s.onAllLimit(0);
        break;
    case J_USERS: {
        char *emails[MAX_USERS];
        for (int i = 0; i < userCount; i++) emails[i] = users[i].email;
        s.onUsersRegistered(0, job->requestId, emails, userCount);
        break;
    }
    case J_USER_INFO: userInfo(job, &s); break;
    case J_PERMISSION: /* 1 FAIL_USER_DEVICE_NOT_FOUND */
        if (d) d->permitted = job->flag;
        s.onPermission(d ? 0 : 1, job->requestId);
        break;
    case J_DELETE: /* the result has no "not found": 2 FAIL_SERVICE_TEMPORARY_NOT_VALID */
        if (d) {
            memmove(d, d + 1, (size_t)(&u->devices[u->deviceCount] - (d + 1)) * sizeof *d);
            u->deviceCount--;
        }
        s.onDelete(d ? 0 : 2, job->requestId);
        break;
    case J_STATISTICS: statistics(job, &s); break;
    case J_END_CHANGED: s.onEndChanged(job->n1); break;
    case J_KICK: s.onKick(job->a); break;
    }
}

static void checkExpiry(void)
{
    Session expired[MAX_SESSIONS];
    int count = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_SESSIONS; i++) {
        if (sessions[i].used && sessions[i].loggedIn && sessions[i].end <= now()) {
            sessions[i].loggedIn = false;
            expired[count++] = sessions[i];
        }
    }
    pthread_mutex_unlock(&lock);
    for (int i = 0; i < count; i++) {
        expired[i].onExpired();
        expired[i].onConnection(DISCONNECTED);
    }
}

static void *work(void *unused)
{
    (void)unused;
    pthread_mutex_lock(&lock);
    while (running) {
        if (!head) {
            struct timespec until;
            clock_gettime(CLOCK_REALTIME, &until);
            until.tv_nsec += 100 * 1000000L;
            if (until.tv_nsec >= 1000000000L) { until.tv_sec++; until.tv_nsec -= 1000000000L; }
            pthread_cond_timedwait(&wake, &lock, &until);
        }
        Job *job = head;
        if (job) { head = job->next; if (!head) tail = NULL; }
        pthread_mutex_unlock(&lock);
        if (job) { run(job); free(job); }
        checkExpiry();
        pthread_mutex_lock(&lock);
    }
    pthread_mutex_unlock(&lock);
    return NULL;
}

/* Queues a job for its session, which must be logged in unless anySession; returns its request id, 0 if not started. */
static int enqueue(Job *job, bool anySession)
{
    int session = job->session;
    pthread_mutex_lock(&lock);
    bool ok = running && session > 0 && session <= MAX_SESSIONS && sessions[session - 1].used && (anySession || sessions[session - 1].loggedIn);
    if (ok) {
        job->requestId = ++lastRequestId;
        if (tail) tail->next = job; else head = job;
        tail = job;
        pthread_cond_signal(&wake);
    }
    int id = ok ? job->requestId : 0;
    pthread_mutex_unlock(&lock);
    if (!ok) free(job);
    return id;
}

static Job *newJob(JobKind kind, int session, const uint8_t *a, uint64_t aSize, const uint8_t *b, uint64_t bSize, uint64_t n1, uint64_t n2, int flag)
{
    Job *job = calloc(1, sizeof *job);
    job->kind = kind; job->session = session; job->flag = flag; job->n1 = n1; job->n2 = n2;
    copyText(job->a, (const char *)a, (size_t)aSize);
    copyText(job->b, (const char *)b, (size_t)bSize);
    return job;
}

static int start(JobKind kind, int session, bool anySession, const uint8_t *a, uint64_t aSize, const uint8_t *b, uint64_t bSize, uint64_t n1, uint64_t n2, int flag)
{
    return enqueue(newJob(kind, session, a, aSize, b, bSize, n1, n2, flag), anySession);
}

EXPORT bool OfficerAPI_Init(void)
{
    if (running) return true;
    userCount = eventCount = 0;
    memset(passwords, 0, sizeof passwords);
    memset(sessions, 0, sizeof sessions);
    if (!load(getenv("OFFICER_API_DATA"))) return false;
    running = true;
    return pthread_create(&worker, NULL, work, NULL) == 0;
}

EXPORT void OfficerAPI_Done(void)
{
    pthread_mutex_lock(&lock);
    bool wasRunning = running;
    running = false;
    pthread_cond_signal(&wake);
    pthread_mutex_unlock(&lock);
    if (wasRunning) pthread_join(worker, NULL);
    for (Job *job = head, *next; job; job = next) { next = job->next; free(job); }
    head = tail = NULL;
    for (int i = 0; i < eventCount; i++) free(events[i]);
    eventCount = 0;
}

EXPORT int32_t OfficerAPI_SessionCreate(OnConnection onConnection, OnLogIn onLogIn, OnExpired onExpired, OnEndChanged onEndChanged,
    OnKick onKick, OnResult onOfficerPassword, OnResult onAdminPassword, OnRequestResult onUserPassword, OnRequestResult onPhone,
    OnResult onAllLimit, OnRequestResult onUserLimit, OnUserInfo onUserInfo, OnRequestResult onPermission, OnRequestResult onDelete,
    OnStatistics onStatistics, OnUsersRegistered onUsersRegistered)
{
    int id = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_SESSIONS && !id; i++) {
        if (sessions[i].used) continue;
        id = i + 1;
        sessions[i] = (Session){ true, false, 0, 0, "", onConnection, onLogIn, onExpired, onEndChanged, onKick, onOfficerPassword,
            onAdminPassword, onUserPassword, onPhone, onAllLimit, onUserLimit, onUserInfo, onPermission, onDelete, onStatistics, onUsersRegistered };
        snprintf(sessions[i].address, TEXT, "localhost/session-%d", id);
    }
    pthread_mutex_unlock(&lock);
    return id;
}

EXPORT void OfficerAPI_SessionDestroy(int32_t session)
{
    pthread_mutex_lock(&lock);
    if (session > 0 && session <= MAX_SESSIONS) sessions[session - 1].used = false;
    pthread_mutex_unlock(&lock);
}

EXPORT void OfficerAPI_Session_Logout(int32_t session)
{
    pthread_mutex_lock(&lock);
    if (session > 0 && session <= MAX_SESSIONS) sessions[session - 1].loggedIn = false;
    pthread_mutex_unlock(&lock);
    start(J_LOGOUT, session, true, NULL, 0, NULL, 0, 0, 0, 0);
}

EXPORT bool OfficerAPI_Session_Login(int32_t session, const uint8_t *serviceName, uint64_t serviceNameSize, const uint8_t *keysFolder,
    uint64_t keysFolderSize, int32_t userType, const uint8_t *password, uint64_t passwordSize)
{
    Job *job = newJob(J_LOGIN, session, serviceName, serviceNameSize, keysFolder, keysFolderSize, 0, 0, userType);
    copyText(job->c, (const char *)password, (size_t)passwordSize);
    return enqueue(job, true) != 0;
}

EXPORT bool OfficerAPI_Session_OfficerPasswordChange(int32_t session, const uint8_t *password, uint64_t size)
{
    return start(J_OFFICER_PASSWORD, session, false, password, size, NULL, 0, 0, 0, 0) != 0;
}

EXPORT bool OfficerAPI_Session_AdminPasswordChange(int32_t session, const uint8_t *password, uint64_t size)
{
    return start(J_ADMIN_PASSWORD, session, false, password, size, NULL, 0, 0, 0, 0) != 0;
}

EXPORT int32_t OfficerAPI_Session_UserPasswordChange(int32_t session, const uint8_t *email, uint64_t emailSize, const uint8_t *password, uint64_t size)
{
    return start(J_USER_PASSWORD, session, false, email, emailSize, password, size, 0, 0, 0);
}

EXPORT int32_t OfficerAPI_Session_ExternalUserPhoneNumberChange(int32_t session, const uint8_t *email, uint64_t emailSize, const uint8_t *phone, uint64_t size)
{
    return start(J_PHONE, session, false, email, emailSize, phone, size, 0, 0, 0);
}

EXPORT int32_t OfficerAPI_Session_MaxDevicesForUserChange(int32_t session, const uint8_t *email, uint64_t emailSize, uint32_t maxDevices)
{
    return start(J_USER_LIMIT, session, false, email, emailSize, NULL, 0, maxDevices, 0, 0);
}

EXPORT bool OfficerAPI_Session_MaxDevicesForAllUsersChange(int32_t session, uint32_t maxDevices)
{
    return start(J_ALL_LIMIT, session, false, NULL, 0, NULL, 0, maxDevices, 0, 0) != 0;
}

/* Kicks the other logged-in session at address; it gets this session's address. */
EXPORT bool OfficerAPI_Session_SessionKick(int32_t session, const char *address)
{
    int target = 0;
    char own[TEXT] = "";
    pthread_mutex_lock(&lock);
    if (session > 0 && session <= MAX_SESSIONS && sessions[session - 1].loggedIn) {
        strcpy(own, sessions[session - 1].address);
        for (int i = 0; i < MAX_SESSIONS && !target; i++)
            if (i != session - 1 && sessions[i].used && sessions[i].loggedIn && address && strcmp(sessions[i].address, address) == 0) {
                sessions[i].loggedIn = false;
                target = i + 1;
            }
    }
    pthread_mutex_unlock(&lock);
    return target && start(J_KICK, target, true, (const uint8_t *)own, strlen(own), NULL, 0, 0, 0, 0) != 0;
}

EXPORT void OfficerAPI_Session_OnUiActivity(int32_t session)
{
    uint64_t end = 0;
    pthread_mutex_lock(&lock);
    if (session > 0 && session <= MAX_SESSIONS && sessions[session - 1].loggedIn)
        end = sessions[session - 1].end = now() + sessionSeconds;
    pthread_mutex_unlock(&lock);
    if (end) start(J_END_CHANGED, session, false, NULL, 0, NULL, 0, end, 0, 0);
}

EXPORT int32_t OfficerAPI_Session_UserInfoGet(int32_t session, const uint8_t *email, uint64_t emailSize)
{
    return start(J_USER_INFO, session, false, email, emailSize, NULL, 0, 0, 0, 0);
}

EXPORT int32_t OfficerAPI_Session_UserDeviceLoginPermissionSet(int32_t session, const uint8_t *email, uint64_t emailSize,
    const uint8_t *device, uint64_t deviceSize, int32_t isLoginPermitted)
{
    return start(J_PERMISSION, session, false, email, emailSize, device, deviceSize, 0, 0, isLoginPermitted != 0);
}

EXPORT int32_t OfficerAPI_Session_ReceiveStatistics(int32_t session, uint64_t from, uint64_t to)
{
    return start(J_STATISTICS, session, false, NULL, 0, NULL, 0, from, to, 0);
}

EXPORT int32_t OfficerAPI_Session_UserDeviceDelete(int32_t session, const uint8_t *email, uint64_t emailSize, const uint8_t *device, uint64_t deviceSize)
{
    return start(J_DELETE, session, false, email, emailSize, device, deviceSize, 0, 0, 0);
}

EXPORT int32_t OfficerAPI_Session_ReceiveUsersRegistered(int32_t session)
{
    return start(J_USERS, session, false, NULL, 0, NULL, 0, 0, 0, 0);
}
