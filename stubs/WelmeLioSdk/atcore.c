/* Stand-in for atcore.dll, the native SDK of the WelmeLio scientific camera, as declared by
 * 001_WelmeLio/src/WelmeLioDeviceNativeWrapper.cs (built by gcc into libatcore.so; Mono maps
 * DllImport("atcore.dll") to it). One simulated camera (index 0) with a small feature table;
 * queued buffers are filled, in queue order, with a frame generated from the current settings
 * when AT_WaitBuffer is called during acquisition. Feature names arrive as UTF-16 (uint16_t,
 * wchar_t is 32-bit on Linux); status codes are those of WelmeLioErrorCodes.cs. */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <time.h>

typedef uint16_t AT_WC;
typedef int (*AT_FeatureCallback)(int hndl, const AT_WC *feature, void *context);

enum { AT_SUCCESS = 0, ERR_NOTINITIALISED = 1, ERR_NOTIMPLEMENTED = 2, ERR_READONLY = 3,
       ERR_NOTWRITABLE = 5, ERR_OUTOFRANGE = 6, ERR_INDEXNOTIMPLEMENTED = 8,
       ERR_EXCEEDEDMAXSTRINGLENGTH = 9, ERR_INVALIDHANDLE = 12, ERR_TIMEDOUT = 13,
       ERR_BUFFERFULL = 14, ERR_INVALIDSIZE = 15, ERR_STRINGNOTIMPLEMENTED = 19,
       ERR_NULL_FEATURE = 20, ERR_NULL_QUEUE_PTR = 34, ERR_NOMEMORY = 37, ERR_DEVICEINUSE = 38 };

#define HANDLE_SYSTEM 1
#define HANDLE_CAMERA 100   /* handle AT_Open gives camera 0 */
#define CAMERA_COUNT 1
#define MAX_QUEUE 32
#define MAX_CALLBACKS 32
#define AT_INFINITE 0xFFFFFFFFu

enum kind { K_ANY = -1, K_INT, K_FLOAT, K_BOOL, K_ENUM, K_STRING, K_COMMAND };

typedef struct {
    const char *name;
    enum kind kind;
    int readonly;       /* never writable */
    int fixed_in_acq;   /* not writable while acquiring */
    int64_t i, imin, imax;   /* int value, bool flag or enum index */
    double f, fmin, fmax;
    AT_WC s[64];
    int smax;
} feature;

static const char *const encodings[] = { "Mono8", "Mono16", "Mono32" };   /* PixelEncoding */
static const int encoding_bytes[] = { 1, 2, 4 };

static feature sys_features[] = {
    { "DeviceCount", K_INT, 1, 0, CAMERA_COUNT, CAMERA_COUNT, CAMERA_COUNT },
    { "SoftwareVersion", K_STRING, 1, 0, .s = u"stand-in 1.0", .smax = 63 },
};

enum { F_EXPOSURE, F_WIDTH, F_HEIGHT, F_STRIDE, F_SIZE, F_ENCODING, F_COOLING, F_ACQUIRING,
       F_SERIAL, F_LABEL, F_START, F_STOP, CAM_FEATURES };
static const feature cam_defaults[CAM_FEATURES] = {
    [F_EXPOSURE]  = { "ExposureTime", K_FLOAT, 0, 0, .f = 0.01, .fmin = 0.001, .fmax = 10.0 },
    [F_WIDTH]     = { "AOIWidth", K_INT, 0, 1, 64, 8, 512 },
    [F_HEIGHT]    = { "AOIHeight", K_INT, 0, 1, 48, 8, 512 },
    [F_STRIDE]    = { "AOIStride", K_INT, 1, 0 },
    [F_SIZE]      = { "ImageSizeBytes", K_INT, 1, 0 },
    [F_ENCODING]  = { "PixelEncoding", K_ENUM, 0, 1, 1, 0, 2 },
    [F_COOLING]   = { "SensorCooling", K_BOOL, 0, 0, 0, 0, 1 },
    [F_ACQUIRING] = { "CameraAcquiring", K_BOOL, 1, 0, 0, 0, 1 },
    [F_SERIAL]    = { "SerialNumber", K_STRING, 1, 0, .s = u"WL-0001", .smax = 63 },
    [F_LABEL]     = { "UserLabel", K_STRING, 0, 0, .s = u"", .smax = 32 },
    [F_START]     = { "AcquisitionStart", K_COMMAND },
    [F_STOP]      = { "AcquisitionStop", K_COMMAND },
};
static feature cam[CAM_FEATURES];

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;
static int inits, cam_open, frames;
static struct { uint8_t *ptr; int size; } queue[MAX_QUEUE];
static int queued;
static struct { int hndl; feature *f; AT_FeatureCallback fn; void *ctx; } cbs[MAX_CALLBACKS];
static int ncbs;

static int name_is(const AT_WC *w, const char *a)
{
    while (*a && *w == (unsigned char)*a) { w++; a++; }
    return *w == 0 && *a == 0;
}

static int wlen(const AT_WC *w) { int n = 0; while (w[n]) n++; return n; }

static int check_handle(int h)
{
    if (!inits) return ERR_NOTINITIALISED;
    if (h == HANDLE_SYSTEM || (h == HANDLE_CAMERA && cam_open)) return AT_SUCCESS;
    return ERR_INVALIDHANDLE;
}

/* Looks the feature up on the handle's table; a feature of another kind counts as not implemented. */
static int find(int h, const AT_WC *name, enum kind k, feature **out)
{
    int rc = check_handle(h), n = h == HANDLE_SYSTEM ? 2 : CAM_FEATURES;
    feature *t = h == HANDLE_SYSTEM ? sys_features : cam;
    if (rc) return rc;
    if (!name) return ERR_NULL_FEATURE;
    for (int i = 0; i < n; i++)
        if (name_is(name, t[i].name))
        {
            if (k != K_ANY && t[i].kind != k) return ERR_NOTIMPLEMENTED;
            *out = &t[i];
            return AT_SUCCESS;
        }
    return ERR_NOTIMPLEMENTED;
}

static int write_check(feature *f)
{
    if (f->readonly) return ERR_READONLY;
    if (f->fixed_in_acq && cam[F_ACQUIRING].i) return ERR_NOTWRITABLE;
    return AT_SUCCESS;
}

static void derive(void)
{
    cam[F_STRIDE].i = cam[F_WIDTH].i * encoding_bytes[cam[F_ENCODING].i];
    cam[F_SIZE].i = cam[F_STRIDE].i * cam[F_HEIGHT].i;
}

static int unlock(int rc) { pthread_mutex_unlock(&mu); return rc; }

/* Unlocks, then calls the callbacks registered on the feature (outside the lock, so they may call in). */
static int changed(int rc, int h, feature *f)
{
    struct { AT_FeatureCallback fn; void *ctx; } call[MAX_CALLBACKS];
    int n = 0;
    AT_WC name[64];
    if (!rc)
    {
        derive();
        for (int i = 0; i < ncbs; i++)
            if (cbs[i].hndl == h && cbs[i].f == f) { call[n].fn = cbs[i].fn; call[n].ctx = cbs[i].ctx; n++; }
    }
    pthread_mutex_unlock(&mu);
    if (n)
    {
        int i = 0;
        for (; f->name[i]; i++) name[i] = (unsigned char)f->name[i];
        name[i] = 0;
        for (i = 0; i < n; i++) call[i].fn(h, name, call[i].ctx);
    }
    return rc;
}

#define LOOKUP(k) feature *f = 0; pthread_mutex_lock(&mu); int rc = find(hndl, feature_name, k, &f)

int AT_InitialiseLibrary(void)
{
    pthread_mutex_lock(&mu);
    inits++;
    return unlock(AT_SUCCESS);
}

static void close_camera(void)
{
    cam_open = 0;
    cam[F_ACQUIRING].i = 0;
    queued = 0;
    for (int i = 0; i < ncbs; i++)
        if (cbs[i].hndl == HANDLE_CAMERA) cbs[i--] = cbs[--ncbs];
    pthread_cond_broadcast(&cv);
}

int AT_FinaliseLibrary(void)
{
    pthread_mutex_lock(&mu);
    if (!inits) return unlock(ERR_NOTINITIALISED);
    if (--inits == 0 && cam_open) close_camera();
    return unlock(AT_SUCCESS);
}

int AT_Open(int cameraIndex, int *hndl)
{
    pthread_mutex_lock(&mu);
    if (!inits) return unlock(ERR_NOTINITIALISED);
    if (cameraIndex < 0 || cameraIndex >= CAMERA_COUNT) return unlock(ERR_OUTOFRANGE);
    if (cam_open) return unlock(ERR_DEVICEINUSE);
    memcpy(cam, cam_defaults, sizeof cam);   /* the camera comes up with its default settings */
    derive();
    cam_open = 1;
    frames = 0;
    *hndl = HANDLE_CAMERA;
    return unlock(AT_SUCCESS);
}

int AT_Close(int hndl)
{
    pthread_mutex_lock(&mu);
    int rc = check_handle(hndl);
    if (!rc && hndl == HANDLE_CAMERA) close_camera();
    return unlock(rc);
}

int AT_RegisterFeatureCallback(int hndl, const AT_WC *feature_name, AT_FeatureCallback fn, void *ctx)
{
    LOOKUP(K_ANY);
    if (!rc && ncbs == MAX_CALLBACKS) rc = ERR_NOMEMORY;
    if (!rc) { cbs[ncbs].hndl = hndl; cbs[ncbs].f = f; cbs[ncbs].fn = fn; cbs[ncbs].ctx = ctx; ncbs++; }
    return unlock(rc);
}

int AT_UnregisterFeatureCallback(int hndl, const AT_WC *feature_name, AT_FeatureCallback fn, void *ctx)
{
    LOOKUP(K_ANY);
    if (rc) return unlock(rc);
    for (int i = 0; i < ncbs; i++)
        if (cbs[i].hndl == hndl && cbs[i].f == f && cbs[i].fn == fn && cbs[i].ctx == ctx)
        {
            cbs[i] = cbs[--ncbs];
            return unlock(AT_SUCCESS);
        }
    return unlock(ERR_NOTIMPLEMENTED);
}

int AT_IsImplemented(int hndl, const AT_WC *feature_name, int *implemented)
{
    LOOKUP(K_ANY);
    *implemented = rc == AT_SUCCESS;
    return unlock(rc == ERR_NOTIMPLEMENTED ? AT_SUCCESS : rc);
}

int AT_IsReadable(int hndl, const AT_WC *feature_name, int *readable)
{
    LOOKUP(K_ANY);
    if (!rc) *readable = f->kind != K_COMMAND;
    return unlock(rc);
}

int AT_IsWritable(int hndl, const AT_WC *feature_name, int *writable)
{
    LOOKUP(K_ANY);
    if (!rc) *writable = write_check(f) == AT_SUCCESS;
    return unlock(rc);
}

int AT_IsReadOnly(int hndl, const AT_WC *feature_name, int *readOnly)
{
    LOOKUP(K_ANY);
    if (!rc) *readOnly = f->readonly;
    return unlock(rc);
}

int AT_SetInt(int hndl, const AT_WC *feature_name, int64_t value)
{
    LOOKUP(K_INT);
    if (!rc) rc = write_check(f);
    if (!rc && (value < f->imin || value > f->imax)) rc = ERR_OUTOFRANGE;
    if (!rc) f->i = value;
    return changed(rc, hndl, f);
}

int AT_GetInt(int hndl, const AT_WC *feature_name, int64_t *value)
{
    LOOKUP(K_INT);
    if (!rc) *value = f->i;
    return unlock(rc);
}

int AT_GetIntMax(int hndl, const AT_WC *feature_name, int64_t *maxValue)
{
    LOOKUP(K_INT);
    if (!rc) *maxValue = f->readonly ? f->i : f->imax;
    return unlock(rc);
}

int AT_GetIntMin(int hndl, const AT_WC *feature_name, int64_t *minValue)
{
    LOOKUP(K_INT);
    if (!rc) *minValue = f->readonly ? f->i : f->imin;
    return unlock(rc);
}

int AT_SetFloat(int hndl, const AT_WC *feature_name, double value)
{
    LOOKUP(K_FLOAT);
    if (!rc) rc = write_check(f);
    if (!rc && (value < f->fmin || value > f->fmax)) rc = ERR_OUTOFRANGE;
    if (!rc) f->f = value;
    return changed(rc, hndl, f);
}

int AT_GetFloat(int hndl, const AT_WC *feature_name, double *value)
{
    LOOKUP(K_FLOAT);
    if (!rc) *value = f->f;
    return unlock(rc);
}

int AT_GetFloatMax(int hndl, const AT_WC *feature_name, double *maxValue)
{
    LOOKUP(K_FLOAT);
    if (!rc) *maxValue = f->fmax;
    return unlock(rc);
}

int AT_GetFloatMin(int hndl, const AT_WC *feature_name, double *minValue)
{
    LOOKUP(K_FLOAT);
    if (!rc) *minValue = f->fmin;
    return unlock(rc);
}

int AT_SetBool(int hndl, const AT_WC *feature_name, int value)
{
    LOOKUP(K_BOOL);
    if (!rc) rc = write_check(f);
    if (!rc) f->i = value != 0;
    return changed(rc, hndl, f);
}

int AT_GetBool(int hndl, const AT_WC *feature_name, int *value)
{
    LOOKUP(K_BOOL);
    if (!rc) *value = (int)f->i;
    return unlock(rc);
}

int AT_SetEnumIndex(int hndl, const AT_WC *feature_name, int value)
{
    LOOKUP(K_ENUM);
    if (!rc) rc = write_check(f);
    if (!rc && (value < f->imin || value > f->imax)) rc = ERR_INDEXNOTIMPLEMENTED;
    if (!rc) f->i = value;
    return changed(rc, hndl, f);
}

int AT_SetEnumString(int hndl, const AT_WC *feature_name, const AT_WC *string)
{
    LOOKUP(K_ENUM);
    if (!rc) rc = write_check(f);
    if (!rc)
    {
        rc = ERR_STRINGNOTIMPLEMENTED;
        for (int i = (int)f->imin; i <= f->imax; i++)
            if (name_is(string, encodings[i])) { f->i = i; rc = AT_SUCCESS; }
    }
    return changed(rc, hndl, f);
}

int AT_GetEnumIndex(int hndl, const AT_WC *feature_name, int *value)
{
    LOOKUP(K_ENUM);
    if (!rc) *value = (int)f->i;
    return unlock(rc);
}

int AT_GetEnumCount(int hndl, const AT_WC *feature_name, int *count)
{
    LOOKUP(K_ENUM);
    if (!rc) *count = (int)(f->imax - f->imin + 1);
    return unlock(rc);
}

int AT_IsEnumIndexAvailable(int hndl, const AT_WC *feature_name, int index, int *available)
{
    LOOKUP(K_ENUM);
    if (!rc) *available = index >= f->imin && index <= f->imax;
    return unlock(rc);
}

int AT_IsEnumIndexImplemented(int hndl, const AT_WC *feature_name, int index, int *implemented)
{
    LOOKUP(K_ENUM);
    if (!rc) *implemented = index >= f->imin && index <= f->imax;
    return unlock(rc);
}

int AT_GetEnumStringByIndex(int hndl, const AT_WC *feature_name, int index, AT_WC *string, int stringLength)
{
    LOOKUP(K_ENUM);
    if (!rc && (index < f->imin || index > f->imax)) rc = ERR_INDEXNOTIMPLEMENTED;
    if (!rc && (int)strlen(encodings[index]) + 1 > stringLength) rc = ERR_EXCEEDEDMAXSTRINGLENGTH;
    if (!rc)
    {
        const char *s = encodings[index];
        do *string++ = (unsigned char)*s; while (*s++);
    }
    return unlock(rc);
}

int AT_Command(int hndl, const AT_WC *feature_name)
{
    LOOKUP(K_COMMAND);
    if (rc) return unlock(rc);
    if (f == &cam[F_START])
    {
        cam[F_ACQUIRING].i = 1;
        frames = 0;
        pthread_cond_broadcast(&cv);
    }
    else
        cam[F_ACQUIRING].i = 0;
    return changed(rc, hndl, &cam[F_ACQUIRING]);
}

int AT_SetString(int hndl, const AT_WC *feature_name, const AT_WC *string)
{
    LOOKUP(K_STRING);
    if (!rc) rc = write_check(f);
    if (!rc && wlen(string) > f->smax) rc = ERR_EXCEEDEDMAXSTRINGLENGTH;
    if (!rc) memcpy(f->s, string, (wlen(string) + 1) * sizeof(AT_WC));
    return changed(rc, hndl, f);
}

int AT_GetString(int hndl, const AT_WC *feature_name, AT_WC *string, int stringLength)
{
    LOOKUP(K_STRING);
    if (!rc && wlen(f->s) + 1 > stringLength) rc = ERR_EXCEEDEDMAXSTRINGLENGTH;
    if (!rc) memcpy(string, f->s, (wlen(f->s) + 1) * sizeof(AT_WC));
    return unlock(rc);
}

int AT_GetStringMaxLength(int hndl, const AT_WC *feature_name, int *maxStringLength)
{
    LOOKUP(K_STRING);
    if (!rc) *maxStringLength = f->smax;
    return unlock(rc);
}

static int camera_handle(int hndl)
{
    int rc = check_handle(hndl);
    return rc ? rc : hndl == HANDLE_CAMERA ? AT_SUCCESS : ERR_INVALIDHANDLE;
}

int AT_QueueBuffer(int hndl, uint8_t *buffer, int bufferSize)
{
    pthread_mutex_lock(&mu);
    int rc = camera_handle(hndl);
    if (!rc && !buffer) rc = ERR_NULL_QUEUE_PTR;
    if (!rc && bufferSize < cam[F_SIZE].i) rc = ERR_INVALIDSIZE;
    if (!rc && queued == MAX_QUEUE) rc = ERR_BUFFERFULL;
    if (!rc)
    {
        queue[queued].ptr = buffer;
        queue[queued].size = bufferSize;
        queued++;
        pthread_cond_broadcast(&cv);
    }
    return unlock(rc);
}

/* Pixel (x, y) of frame n: the exposure in milliseconds + x + y + n, saturating at the encoding's top. */
static void generate_frame(uint8_t *p)
{
    int bytes = encoding_bytes[cam[F_ENCODING].i];
    uint64_t top = bytes == 4 ? 0xFFFFFFFFu : (1u << (8 * bytes)) - 1;
    uint64_t base = (uint64_t)(cam[F_EXPOSURE].f * 1000.0 + 0.5) + frames;
    for (int64_t y = 0; y < cam[F_HEIGHT].i; y++)
        for (int64_t x = 0; x < cam[F_WIDTH].i; x++)
        {
            uint64_t v = base + x + y;
            if (v > top) v = top;
            uint8_t *px = p + y * cam[F_STRIDE].i + x * bytes;
            for (int b = 0; b < bytes; b++) px[b] = (uint8_t)(v >> (8 * b));
        }
}

int AT_WaitBuffer(int hndl, uint8_t **ptr, int *ptrSize, unsigned int timeout)
{
    struct timespec until;
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_sec += timeout / 1000;
    until.tv_nsec += (long)(timeout % 1000) * 1000000L;
    if (until.tv_nsec >= 1000000000L) { until.tv_sec++; until.tv_nsec -= 1000000000L; }
    pthread_mutex_lock(&mu);
    int rc = camera_handle(hndl);
    while (!rc && !(cam[F_ACQUIRING].i && queued))
    {
        if (timeout == AT_INFINITE) pthread_cond_wait(&cv, &mu);
        else if (pthread_cond_timedwait(&cv, &mu, &until) == ETIMEDOUT) rc = ERR_TIMEDOUT;
        if (!rc) rc = camera_handle(hndl);
    }
    if (rc) return unlock(rc);
    *ptr = queue[0].ptr;
    *ptrSize = (int)cam[F_SIZE].i;
    memmove(queue, queue + 1, --queued * sizeof queue[0]);
    generate_frame(*ptr);
    frames++;
    return unlock(AT_SUCCESS);
}

int AT_Flush(int hndl)
{
    pthread_mutex_lock(&mu);
    int rc = camera_handle(hndl);
    if (!rc) queued = 0;
    return unlock(rc);
}
