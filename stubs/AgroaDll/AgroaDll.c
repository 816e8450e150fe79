/* Stand-in for AgroaDll.dll, the native wrapper of a video SDK (RTC engine, audio device manager and
 * signalling) that 001_AgroaInvoke calls through DllImport; that library can't be had here.
 * A plain engine inside one process: it keeps what it is given (profile, role, video, mutes, views,
 * devices, volumes, channel, account, attributes), and engines or signalling instances in the same
 * channel see each other. Callbacks are read from their container when they fire and arrive on the
 * instance's own thread, as an SDK's do: the RTC engine's starts in CallInitialize, the signalling
 * one is the thread that calls CallStart. The stand-in audio devices hear a steady sound at the
 * recording volume; the last-mile test times a round trip over the loopback interface.
 * Built with gcc by 001_AgroaInvoke/AgroaInvoke.csproj into libAgroaDll.so. */
#include <arpa/inet.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>

typedef void (*fn)();
typedef struct Ev { struct Ev *next; long long due; int kind, gen, a, b, c; unsigned u; char *s[3]; } Ev;
typedef struct { pthread_mutex_t mu; pthread_cond_t cv; Ev *head; int stop; } Loop;

static pthread_mutex_t G = PTHREAD_MUTEX_INITIALIZER; /* guards all engine and signalling state */
static unsigned lastUid = 1000;

static long long now_ms(void) { struct timeval t; gettimeofday(&t, 0); return t.tv_sec * 1000LL + t.tv_usec / 1000; }

static char *copy(const char *s, size_t n) {
    size_t l = s ? strnlen(s, n) : 0;
    char *d = malloc(l + 1);
    if (l) memcpy(d, s, l);
    d[l] = 0;
    return d;
}

static void post(Loop *l, int delay, int kind, int gen, unsigned u, int a, int b, int c, const char *s0, const char *s1, const char *s2) {
    Ev *e = calloc(1, sizeof *e), **p;
    e->due = now_ms() + delay; e->kind = kind; e->gen = gen; e->u = u; e->a = a; e->b = b; e->c = c;
    e->s[0] = copy(s0, PTRDIFF_MAX); e->s[1] = copy(s1, PTRDIFF_MAX); e->s[2] = copy(s2, PTRDIFF_MAX);
    pthread_mutex_lock(&l->mu);
    for (p = &l->head; *p && (*p)->due <= e->due; p = &(*p)->next) ;
    e->next = *p; *p = e;
    pthread_cond_signal(&l->cv);
    pthread_mutex_unlock(&l->mu);
}

static void drop(Ev *e) { free(e->s[0]); free(e->s[1]); free(e->s[2]); free(e); }

/* Runs the events of one instance in time order until stopped. */
static void run(Loop *l, void (*fire)(void *, Ev *), void *owner) {
    pthread_mutex_lock(&l->mu);
    while (!l->stop) {
        Ev *e = l->head;
        if (!e) { pthread_cond_wait(&l->cv, &l->mu); continue; }
        if (e->due > now_ms()) {
            struct timespec t = { e->due / 1000, e->due % 1000 * 1000000 };
            pthread_cond_timedwait(&l->cv, &l->mu, &t);
            continue;
        }
        l->head = e->next;
        pthread_mutex_unlock(&l->mu);
        fire(owner, e);
        drop(e);
        pthread_mutex_lock(&l->mu);
    }
    while (l->head) { Ev *e = l->head; l->head = e->next; drop(e); }
    pthread_mutex_unlock(&l->mu);
}

static void stop(Loop *l) { pthread_mutex_lock(&l->mu); l->stop = 1; pthread_cond_signal(&l->cv); pthread_mutex_unlock(&l->mu); }

/* ---- RTC engine. Event kinds are the container's slot numbers. ---- */
enum { API, ERROR, FIRST_FRAME, JOINED, USER_JOINED, USER_OFFLINE, LASTMILE, VOLUME, INTERRUPTED, LOST, REJOINED, SLOTS };
enum { NOT_INITIALIZED = -7, INVALID_ARGUMENT = -2, JOIN_REJECTED = -17 };

typedef struct { unsigned uid; void *view; int mode, muteA, muteV, joined, decoded; } Remote;
typedef struct Engine {
    Loop loop; pthread_t th; fn *slots; struct Engine *next;
    int inited, profile, role, video, preview, w, h, muteA, muteV, capturing, localMode;
    int lastmile, lastmileGen, echo, volMs, volGen, dev[2], vol[2];
    void *localView, *screen;
    char appId[256], channel[256]; unsigned uid; long long joinedAt;
    Remote rem[32];
} Engine;
typedef struct { fn *slots; } Handler;
typedef struct { Engine *e; } Adm;
typedef struct { int kind; } Devices;

static Engine *engines;
static const char *devName[2][2] = { { "Speakers", "Headphones" }, { "Microphone", "Headset Microphone" } };
static const char *devId[2][2] = { { "playback-0", "playback-1" }, { "recording-0", "recording-1" } };

static void size_of(int profile, int swap, int *w, int *h) {
    static const int W[] = { 160, 320, 320, 640, 640, 1280, 1920, 3840 }, H[] = { 120, 180, 240, 360, 480, 720, 1080, 2160 };
    int t = profile == 100 ? 3 : profile / 10 > 7 ? 7 : profile / 10;
    *w = profile == 66 || profile == 67 ? 2560 : W[t];
    *h = profile == 66 || profile == 67 ? 1440 : H[t];
    if (swap) { int x = *w; *w = *h; *h = x; }
}

static int sends(Engine *e) { return e->profile == 0 || e->role == 1; } /* communication, or a live broadcaster */

static Remote *remote(Engine *e, unsigned uid, int add) {
    Remote *free_ = 0;
    if (!uid) return 0; /* 0 marks a free slot */
    for (int i = 0; i < 32; i++) {
        if (e->rem[i].uid == uid) return &e->rem[i];
        if (!e->rem[i].uid && !free_) free_ = &e->rem[i];
    }
    if (!add || !free_) return 0;
    free_->uid = uid;
    return free_;
}

/* rx learns of tx's arrival and, once tx sends video rx doesn't mute, of its first decoded frame. */
static void see(Engine *rx, Engine *tx) {
    Remote *r;
    if (!sends(tx) || !(r = remote(rx, tx->uid, 1))) return;
    int elapsed = (int)(now_ms() - rx->joinedAt);
    if (!r->joined) { r->joined = 1; post(&rx->loop, 0, USER_JOINED, 0, tx->uid, elapsed, 0, 0, 0, 0, 0); }
    if (!r->decoded && tx->video && !tx->muteV && !r->muteV) {
        r->decoded = 1;
        post(&rx->loop, 0, FIRST_FRAME, 0, tx->uid, tx->w, tx->h, elapsed, 0, 0, 0);
    }
}

static void relink(Engine *e) {
    for (Engine *p = engines; p && e->channel[0]; p = p->next)
        if (p != e && !strcmp(p->channel, e->channel)) { see(p, e); see(e, p); }
}

/* The others in e's channel lose e. */
static void gone(Engine *e, int reason) {
    Remote *r;
    for (Engine *p = engines; p && e->channel[0]; p = p->next)
        if (p != e && !strcmp(p->channel, e->channel) && (r = remote(p, e->uid, 0))) {
            if (r->joined) post(&p->loop, 0, USER_OFFLINE, 0, e->uid, reason, 0, 0, 0, 0, 0);
            memset(r, 0, sizeof *r);
        }
}

static void arm_volume(Engine *e) {
    if (++e->volGen && e->volMs > 0) post(&e->loop, e->volMs, VOLUME, e->volGen, 0, 0, 0, 0, 0, 0, 0);
}

/* Quality of the link the test can reach here, the loopback one, from a UDP round trip. */
static int lastmile_quality(void) {
    struct sockaddr_in a = { 0 };
    socklen_t n = sizeof a;
    struct timeval limit = { 1, 0 };
    char b[64] = { 0 };
    int s = socket(AF_INET, SOCK_DGRAM, 0), ok = 0;
    long long t = now_ms();
    a.sin_family = AF_INET;
    a.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    if (s >= 0 && !bind(s, (void *)&a, n) && !getsockname(s, (void *)&a, &n)
        && !setsockopt(s, SOL_SOCKET, SO_RCVTIMEO, &limit, sizeof limit))
        ok = sendto(s, b, sizeof b, 0, (void *)&a, n) > 0 && recv(s, b, sizeof b, 0) > 0;
    if (s >= 0) close(s);
    t = now_ms() - t;
    return !ok ? 6 : t < 20 ? 1 : t < 50 ? 2 : t < 100 ? 3 : t < 200 ? 4 : 5;
}

static void rtc_fire(void *o, Ev *v) {
    Engine *e = o;
    struct { unsigned uid, volume; } speaker = { 0, 0 };
    if (v->kind == LASTMILE || v->kind == VOLUME) {
        pthread_mutex_lock(&G);
        int live = v->kind == LASTMILE ? e->lastmile && v->gen == e->lastmileGen
                                       : v->gen == e->volGen && e->volMs > 0 && (e->echo || e->channel[0]);
        if (live) post(&e->loop, v->kind == LASTMILE ? 1000 : e->volMs, v->kind, v->gen, 0, 0, 0, 0, 0, 0, 0);
        speaker.volume = e->muteA ? 0 : e->vol[1];
        pthread_mutex_unlock(&G);
        if (!live) return;
    }
    fn f = e->slots[v->kind];
    if (!f) return;
    switch (v->kind) {
    case API: f(v->s[0], v->a); break;
    case FIRST_FRAME: f(v->u, v->a, v->b, v->c); break;
    case JOINED: f(v->s[0], v->u, v->a); break;
    case USER_JOINED: case USER_OFFLINE: f(v->u, v->a); break;
    case LASTMILE: f(lastmile_quality()); break;
    case VOLUME: f(&speaker, 1u, (int)speaker.volume); break;
    }
}

static void *rtc_main(void *o) { run(&((Engine *)o)->loop, rtc_fire, o); return 0; }

/* Stores v in *field under the lock; after a change that may start video, peers are told. */
static int put(Engine *e, int *field, int v, int link) {
    if (!e || !e->inited) return NOT_INITIALIZED;
    pthread_mutex_lock(&G);
    *field = v;
    if (link) relink(e);
    pthread_mutex_unlock(&G);
    return 0;
}

void *CalldCeateAgoraRtcEngine(void) {
    Engine *e = calloc(1, sizeof *e);
    pthread_mutex_init(&e->loop.mu, 0);
    pthread_cond_init(&e->loop.cv, 0);
    e->role = 2;
    e->vol[0] = e->vol[1] = 255;
    size_of(30, 0, &e->w, &e->h);
    pthread_mutex_lock(&G);
    e->next = engines; engines = e;
    pthread_mutex_unlock(&G);
    return e;
}

void *CreateEventContainer(void) { return calloc(SLOTS, sizeof(fn)); }
void *CreateRtcEventHandler(fn *container) { Handler *h = malloc(sizeof *h); h->slots = container; return h; }

#define SETTER(name, slot) int name(fn *c, fn f) { c[slot] = f; return 0; }
SETTER(CallSetApiCallExecutedEvent, API)
SETTER(CallSetErrorEvent, ERROR)
SETTER(CallFirstRemoteVideoDecodedEvent, FIRST_FRAME)
SETTER(CallJoinChannelSuccessEvent, JOINED)
SETTER(CallOnUserJoined, USER_JOINED)
SETTER(CallOnUserOffline, USER_OFFLINE)
SETTER(CallOnLastmileQuality, LASTMILE)
SETTER(CallAudioVolumeIndication, VOLUME)
SETTER(CallConnectionInterrupted, INTERRUPTED)
SETTER(CallConnectionLost, LOST)
SETTER(CallRejoinChannelSuccess, REJOINED)

int CallInitialize(Engine *e, Handler *h, const char *appId) {
    if (!appId || !*appId || !h) return INVALID_ARGUMENT;
    pthread_mutex_lock(&G);
    snprintf(e->appId, sizeof e->appId, "%s", appId);
    e->slots = h->slots;
    if (!e->inited) pthread_create(&e->th, 0, rtc_main, e);
    e->inited = 1;
    pthread_mutex_unlock(&G);
    return 0;
}

void *CallCreateAgoraRtcEngine(Engine *e, Handler *h, const char *appId) { return CallInitialize(e, h, appId) ? 0 : e; }

int CallLeaveChannel(Engine *e) {
    if (!e || !e->inited) return NOT_INITIALIZED;
    pthread_mutex_lock(&G);
    gone(e, 0);
    e->channel[0] = 0;
    memset(e->rem, 0, sizeof e->rem);
    pthread_mutex_unlock(&G);
    return 0;
}

void *DisposeEngine(Engine *e, Handler *h, fn *container) {
    CallLeaveChannel(e);
    pthread_mutex_lock(&G);
    for (Engine **p = &engines; *p; p = &(*p)->next)
        if (*p == e) { *p = e->next; break; }
    pthread_mutex_unlock(&G);
    stop(&e->loop);
    /* The container stays with its managed owner, which may still set callbacks on it. */
    if (e->inited && pthread_equal(e->th, pthread_self())) { pthread_detach(e->th); return 0; }
    if (e->inited) pthread_join(e->th, 0);
    free(e);
    free(h);
    return 0;
}

/* No server checks the key here; the uid is given or assigned. */
int CallJoinChannel(Engine *e, const char *key, const char *channel, const char *info, unsigned uid) {
    if (!e || !e->inited) return NOT_INITIALIZED;
    if (!channel || !*channel || strlen(channel) >= sizeof e->channel) return INVALID_ARGUMENT;
    pthread_mutex_lock(&G);
    int rc = e->channel[0] ? JOIN_REJECTED : 0;
    if (!rc) {
        strcpy(e->channel, channel);
        e->uid = uid ? uid : ++lastUid;
        e->joinedAt = now_ms();
        post(&e->loop, 0, JOINED, 0, e->uid, 0, 0, 0, channel, 0, 0);
        relink(e);
        arm_volume(e);
    }
    pthread_mutex_unlock(&G);
    return rc;
}

int CallSetChannelProfile(Engine *e, int profile) { return put(e, &e->profile, profile, 0); }
int CallEnableVideo(Engine *e) { return put(e, &e->video, 1, 1); }
int CallDisableVideo(Engine *e) { return put(e, &e->video, 0, 0); }
int CallStartPreview(Engine *e) { return put(e, &e->preview, 1, 0); }
int CallStopPreview(Engine *e) { return put(e, &e->preview, 0, 0); }
int CallMuteLocalAudioStream(Engine *e, int mute) { return put(e, &e->muteA, mute, 0); }
int CallMuteLocalVideoStream(Engine *e, int mute) { return put(e, &e->muteV, mute, 1); }
int CallStartEchoTest(Engine *e) { int rc = put(e, &e->echo, 1, 0); if (!rc) { pthread_mutex_lock(&G); arm_volume(e); pthread_mutex_unlock(&G); } return rc; }
int CallstopEchoTest(Engine *e) { return put(e, &e->echo, 0, 0); }
int CallDisableLastmileTest(Engine *e) { return put(e, &e->lastmile, 0, 0); }
int CallEnableDualStreamMode(Engine *e, int enabled) { return e && e->inited ? 0 : NOT_INITIALIZED; } /* one stream size here */

int CallEnableLastmileTest(Engine *e) {
    int rc = put(e, &e->lastmile, 1, 0);
    if (!rc) { pthread_mutex_lock(&G); post(&e->loop, 1000, LASTMILE, ++e->lastmileGen, 0, 0, 0, 0, 0, 0, 0); pthread_mutex_unlock(&G); }
    return rc;
}

int CallEnableAudioVolumeIndication(Engine *e, int ms, int smooth) {
    int rc = put(e, &e->volMs, ms, 0);
    if (!rc) { pthread_mutex_lock(&G); arm_volume(e); pthread_mutex_unlock(&G); }
    return rc;
}

int CallSetClientRole(Engine *e, int role, const char *permissionKey) {
    if (!e || !e->inited) return NOT_INITIALIZED;
    if (role != 1 && role != 2) return INVALID_ARGUMENT;
    pthread_mutex_lock(&G);
    if (sends(e) && e->profile != 0 && role == 2) gone(e, 2); /* a host becomes audience */
    e->role = role;
    relink(e);
    pthread_mutex_unlock(&G);
    return 0;
}

int CallSetVideoProfile(Engine *e, int profile, int swap) {
    if (!e || !e->inited) return NOT_INITIALIZED;
    pthread_mutex_lock(&G);
    size_of(profile, swap, &e->w, &e->h);
    pthread_mutex_unlock(&G);
    return 0;
}

int CallSetVideoProfileEx(Engine *e, int width, int height, int frameRate, int bitrate) {
    if (!e || !e->inited) return NOT_INITIALIZED;
    if (width <= 0 || height <= 0) return INVALID_ARGUMENT;
    pthread_mutex_lock(&G);
    e->w = width; e->h = height;
    pthread_mutex_unlock(&G);
    return 0;
}

int CallSetupLocalVideo(Engine *e, void *view, int mode, unsigned uid) {
    if (!e || !e->inited) return NOT_INITIALIZED;
    pthread_mutex_lock(&G);
    e->localView = view; e->localMode = mode;
    pthread_mutex_unlock(&G);
    return 0;
}

static int mute_remote(Engine *e, unsigned uid, int audio, int mute) {
    if (!e || !e->inited) return NOT_INITIALIZED;
    pthread_mutex_lock(&G);
    Remote *r = remote(e, uid, 1);
    if (r && audio) r->muteA = mute;
    if (r && !audio) { r->muteV = mute; relink(e); }
    pthread_mutex_unlock(&G);
    return r ? 0 : INVALID_ARGUMENT;
}

int CallMuteRemoteAudioStream(Engine *e, unsigned uid, int mute) { return mute_remote(e, uid, 1, mute); }
int CallMuteRemoteVideoStream(Engine *e, unsigned uid, int mute) { return mute_remote(e, uid, 0, mute); }

int CallSetupRemoteVideo(Engine *e, void *view, int mode, unsigned uid) {
    if (!e || !e->inited) return NOT_INITIALIZED;
    pthread_mutex_lock(&G);
    Remote *r = remote(e, uid, 1);
    if (r) { r->view = view; r->mode = mode; }
    pthread_mutex_unlock(&G);
    return r ? 0 : INVALID_ARGUMENT;
}

static int capture(Engine *e, void *window, int on) {
    if (!e || !e->inited) return NOT_INITIALIZED;
    pthread_mutex_lock(&G);
    e->screen = window; e->capturing = on;
    post(&e->loop, 0, API, 0, 0, 0, 0, 0, on ? "che.video.start_screen_capture" : "che.video.stop_screen_capture", 0, 0);
    pthread_mutex_unlock(&G);
    return 0;
}

int CallStartScreenCapture(Engine *e, void *window) { return capture(e, window, 1); }
int CallStopScreenCapture(Engine *e) { return capture(e, 0, 0); }

/* ---- Audio device manager: kind 0 is playback, 1 recording. ---- */
void *CallGetAudioDeviceManager(Engine *e) { Adm *m = malloc(sizeof *m); m->e = e; return m; }
void CallReleaseAudioDeviceManager(Adm *m) { free(m); }
static void *devices(int kind) { Devices *d = malloc(sizeof *d); d->kind = kind; return d; }
void *CallEnumeratePlaybackDevices(Adm *m) { return devices(0); }
void *CallEnumerateRecordingDevices(Adm *m) { return devices(1); }
unsigned CallGetPlayDeviceCount(Devices *d) { return 2; }
void CallReleasePlayDeviceCollection(Devices *d) { free(d); }

int CallGetPlayDevice(Devices *d, unsigned i, char *name, char *id) {
    if (i >= 2) return 0;
    strcpy(name, devName[d->kind][i]);
    strcpy(id, devId[d->kind][i]);
    return 1;
}

static int get_device(Adm *m, int kind, char *id) {
    pthread_mutex_lock(&G);
    strcpy(id, devId[kind][m->e->dev[kind]]);
    pthread_mutex_unlock(&G);
    return 0;
}

static int set_device(Adm *m, int kind, const char *id) {
    for (int i = 0; i < 2; i++)
        if (!strcmp(id, devId[kind][i])) { pthread_mutex_lock(&G); m->e->dev[kind] = i; pthread_mutex_unlock(&G); return 0; }
    return INVALID_ARGUMENT;
}

static int set_volume(Adm *m, int kind, int v) {
    if (v < 0 || v > 255) return INVALID_ARGUMENT;
    pthread_mutex_lock(&G);
    m->e->vol[kind] = v;
    pthread_mutex_unlock(&G);
    return 0;
}

int CallGetPlaybackDevice(Adm *m, char *id) { return get_device(m, 0, id); }
int CallGetRecordingDevice(Adm *m, char *id) { return get_device(m, 1, id); }
int CallSetPlaybackDevice(Adm *m, const char *id) { return set_device(m, 0, id); }
int CallSetRecordingDevice(Adm *m, const char *id) { return set_device(m, 1, id); }
int CallGetPlaybackDeviceVolume(Adm *m, int *v) { *v = m->e->vol[0]; return 0; }
int CallGetRecordingDeviceVolume(Adm *m, int *v) { *v = m->e->vol[1]; return 0; }
int CallSetPlaybackDeviceVolume(Adm *m, int v) { return set_volume(m, 0, v); }
int CallSetRecordingDeviceVolume(Adm *m, int v) { return set_volume(m, 1, v); }

/* ---- Signalling. Event kinds are the callback container's slot numbers. ---- */
enum { LOGIN_OK, LOGIN_FAILED, LOG, CHANNEL_JOINED, CHANNEL_USER_JOINED, CHANNEL_JOIN_FAILED, MESSAGE, SEND_OK, SEND_FAILED, ATTRS, SIG_SLOTS };
enum { NO_ACCOUNT = 1, NOT_LOGGED_IN = 2, NOT_IN_CHANNEL = 3 };

typedef struct Sig {
    Loop loop; fn *slots; struct Sig *next;
    char vendor[256], account[256], channel[256]; unsigned uid; int logged, nattrs;
    struct { char name[256], value[128]; } attr[32];
} Sig;

static Sig *sigs;

static void sig_fire(void *o, Ev *v) {
    Sig *s = o;
    fn f = s->slots ? s->slots[v->kind] : 0;
    char **t = v->s;
    if (!f) return;
    switch (v->kind) {
    case LOGIN_OK: f(v->u, v->a); break;
    case LOGIN_FAILED: f(v->a); break;
    case CHANNEL_JOINED: case SEND_OK: f(t[0], (unsigned)strlen(t[0])); break;
    case CHANNEL_USER_JOINED: f(t[0], (unsigned)strlen(t[0]), v->u); break;
    case CHANNEL_JOIN_FAILED: case SEND_FAILED: f(t[0], (unsigned)strlen(t[0]), v->a); break;
    case MESSAGE: f(t[0], (unsigned)strlen(t[0]), t[1], (unsigned)strlen(t[1]), v->u, t[2], (unsigned)strlen(t[2])); break;
    case ATTRS: f(t[0], (unsigned)strlen(t[0]), t[1], (unsigned)strlen(t[1])); break;
    }
}

void *CreateAgoraSignalInstance(const char *vendor, size_t n) {
    Sig *s = calloc(1, sizeof *s);
    pthread_mutex_init(&s->loop.mu, 0);
    pthread_cond_init(&s->loop.cv, 0);
    char *v = copy(vendor, n);
    snprintf(s->vendor, sizeof s->vendor, "%s", v);
    free(v);
    pthread_mutex_lock(&G);
    s->next = sigs; sigs = s;
    pthread_mutex_unlock(&G);
    return s;
}

void *CreateSignalCallBackContainer(void) { return calloc(SIG_SLOTS, sizeof(fn)); }
void ReleaseCallbackContainer(fn *c) { free(c); }
void *CallAgoraRegisterCallBack(Sig *s, fn *c) { s->slots = c; return s; }

#define SIG_SETTER(name, slot) void name(fn *c, fn f) { c[slot] = f; }
SIG_SETTER(CallLoginSuccessEvent, LOGIN_OK)
SIG_SETTER(CallLoginFailedEvent, LOGIN_FAILED)
SIG_SETTER(CallLogEvent, LOG)
SIG_SETTER(CallnChannelJoinedEvent, CHANNEL_JOINED)
SIG_SETTER(CallChannelUserJoinedEvent, CHANNEL_USER_JOINED)
SIG_SETTER(CallChannelJoinFailedEvent, CHANNEL_JOIN_FAILED)
SIG_SETTER(CallMessageChannelReceive, MESSAGE)
SIG_SETTER(CallMessageSendSuccess, SEND_OK)
SIG_SETTER(CallMessageSendError, SEND_FAILED)
SIG_SETTER(CallUserAttrAllResult, ATTRS)

/* The instance's event loop: blocks until CallStop, then frees the instance. */
void CallStart(Sig *s) {
    run(&s->loop, sig_fire, s);
    free(s);
}

void Calllogout(Sig *s) {
    pthread_mutex_lock(&G);
    s->logged = 0;
    s->channel[0] = 0;
    pthread_mutex_unlock(&G);
}

void CallStop(Sig *s) {
    Calllogout(s);
    pthread_mutex_lock(&G);
    for (Sig **p = &sigs; *p; p = &(*p)->next)
        if (*p == s) { *p = s->next; break; }
    pthread_mutex_unlock(&G);
    stop(&s->loop);
}

/* No server checks the token here; the uid is given or assigned. */
void CallLogin(Sig *s, const char *vendor, size_t vn, const char *account, size_t an, const char *token, size_t tn,
               unsigned uid, const char *device, size_t dn) {
    char *a = copy(account, an);
    pthread_mutex_lock(&G);
    if (!*a || strlen(a) >= sizeof s->account) post(&s->loop, 0, LOGIN_FAILED, 0, 0, NO_ACCOUNT, 0, 0, 0, 0, 0);
    else {
        strcpy(s->account, a);
        s->uid = uid ? uid : ++lastUid;
        s->logged = 1;
        post(&s->loop, 0, LOGIN_OK, 0, s->uid, 0, 0, 0, 0, 0, 0);
    }
    pthread_mutex_unlock(&G);
    free(a);
}

void CallLogin2(Sig *s, const char *vendor, size_t vn, const char *account, size_t an, const char *token, size_t tn,
                unsigned uid, const char *device, size_t dn, int retrySeconds, int retries) {
    CallLogin(s, vendor, vn, account, an, token, tn, uid, device, dn);
}

void CallchannelJoin(Sig *s, const char *channel, size_t n) {
    char *c = copy(channel, n);
    pthread_mutex_lock(&G);
    if (!s->logged || !*c || strlen(c) >= sizeof s->channel) post(&s->loop, 0, CHANNEL_JOIN_FAILED, 0, 0, NOT_LOGGED_IN, 0, 0, c, 0, 0);
    else {
        strcpy(s->channel, c);
        post(&s->loop, 0, CHANNEL_JOINED, 0, 0, 0, 0, 0, c, 0, 0);
        for (Sig *p = sigs; p; p = p->next)
            if (p != s && p->logged && !strcmp(p->channel, c)) post(&p->loop, 0, CHANNEL_USER_JOINED, 0, s->uid, 0, 0, 0, s->account, 0, 0);
    }
    pthread_mutex_unlock(&G);
    free(c);
}

void CallmessageChannelSend(Sig *s, const char *channel, size_t cn, const char *msg, size_t mn, const char *id, size_t idn) {
    char *c = copy(channel, cn), *m = copy(msg, mn), *i = copy(id, idn);
    pthread_mutex_lock(&G);
    if (!s->logged || strcmp(s->channel, c)) post(&s->loop, 0, SEND_FAILED, 0, 0, NOT_IN_CHANNEL, 0, 0, i, 0, 0);
    else {
        post(&s->loop, 0, SEND_OK, 0, 0, 0, 0, 0, i, 0, 0);
        for (Sig *p = sigs; p; p = p->next)
            if (p != s && p->logged && !strcmp(p->channel, c)) post(&p->loop, 0, MESSAGE, 0, s->uid, 0, 0, 0, c, s->account, m);
    }
    pthread_mutex_unlock(&G);
    free(c); free(m); free(i);
}

void CallsetAttr(Sig *s, const char *name, size_t nn, const char *value, size_t vn) {
    char *n = copy(name, nn), *v = copy(value, vn);
    int i;
    pthread_mutex_lock(&G);
    for (i = 0; i < s->nattrs && strcmp(s->attr[i].name, n); i++) ;
    if (i < 32) {
        snprintf(s->attr[i].name, sizeof s->attr[i].name, "%s", n);
        snprintf(s->attr[i].value, sizeof s->attr[i].value, "%s", v);
        if (i == s->nattrs) s->nattrs++;
    }
    pthread_mutex_unlock(&G);
    free(n); free(v);
}

/* Answers with the account's attributes as one JSON object. */
void CallgetUserAttrAll(Sig *s, const char *account, size_t n) {
    char *a = copy(account, n), json[32 * 400] = "{";
    pthread_mutex_lock(&G);
    for (Sig *p = sigs; p; p = p->next)
        if (p->logged && !strcmp(p->account, a))
            for (int i = 0; i < p->nattrs; i++)
                snprintf(json + strlen(json), sizeof json - strlen(json), "%s\"%s\":\"%s\"", i ? "," : "", p->attr[i].name, p->attr[i].value);
    strcat(json, "}");
    post(&s->loop, 0, ATTRS, 0, 0, 0, 0, 0, a, json, 0);
    pthread_mutex_unlock(&G);
    free(a);
}
