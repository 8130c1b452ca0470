/*
 * Stand-in for the phone's native library libUnityAndroidBridge.so (the AR engine, the camera, the
 * renderer and the link to the cloud recognition server), which can't be had here. It exports
 * every UnityAndroidBindings_* and UnityBelledexBindings_* function that AndroidPlatformBridge and
 * AndroidSyteTec declare and does their work plainly, from its input:
 *
 * - The camera films a scene text file that the host names with StandIn_LoadScene (the one
 *   export of its own). One statement a line, '#' starts a comment:
 *       fov DEGREES                 field of view (default 60)
 *       view 16 floats              view matrix, row by row as in Matrix (default identity)
 *       surfaceangle DEGREES        camera-to-surface angle (default 0)
 *       arbridge AVAILABILITY       an ArBridgeAvailability name (default Unsupported)
 *       camera error                the camera fails to open
 *       target NAME FROM TO 16 floats   NAME is in view from frame FROM to frame TO, with that
 *                                   model view matrix (translation in the 13th to 15th float)
 *   Frames count up by one on each UnityAndroidBindings_Update. Without a scene it films nothing.
 * - A target collection is a text file, one target a line:
 *       image NAME HEIGHT SCALEX SCALEY [cylinder CIRCUMFERENCEBASE CIRCUMFERENCETOP] [rating R] [metadata TEXT]
 *       object NAME SCALEX SCALEY SCALEZ
 *   file:///android_asset/REL means REL under the StreamingAssets folder beside this library.
 * - The cloud recognition server is a local folder, named by the custom server URL; the target
 *   collection id names a collection file in it. No network is used.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_ITEMS 64
#define MAX_TARGETS 256
#define FRAMES_PER_SECOND 30
#define MIN_RECOGNITION_INTERVAL 1.0
#define FRAME_SIZE 4

typedef struct { float m[16]; } Matrix;

typedef struct {
    float horizontalFieldOfView;
    int32_t width, height, cameraPosition, colorSpace, timestampScale, hasIntrinsicsCalibration;
    float principalPointX, principalPointY, focalLengthX, focalLengthY;
} ColorCameraFrameMetadata;

typedef struct { void *data; uint32_t dataSize; int32_t pixelStride, rowStride; } CameraFramePlane;

typedef struct {
    int64_t frameId, timestamp;
    ColorCameraFrameMetadata colorMetadata;
    CameraFramePlane *planes;
    int32_t sizeOfPlaneData, planeCount, hasPose;
    Matrix matrix;
} UnityFrame;

typedef struct {
    int64_t targetId, trackerId;
    const char *name;
    Matrix modelViewMatrix;
    float scaleX, scaleY, physicalTargetHeight;
    int32_t targetType;
    float circumferenceBase, circumferenceTop;
} MarshalImageTarget;

typedef struct {
    int64_t targetId, trackerId;
    const char *name;
    Matrix modelViewMatrix;
    float scaleX, scaleY, scaleZ;
} MarshalObjectTarget;

typedef struct { int32_t code; const char *domain; const char *message; } ErrorRecord;

/* The 20 callbacks, in the order of CSharpFunctions, with the types of TrackerManager's delegates. */
typedef struct {
    void (*DebugLogError)(const char *message);
    void (*TargetCollectionResourceFailed)(int64_t id, int32_t count, const ErrorRecord *errors);
    void (*TargetCollectionResourceInitialized)(int64_t id);
    void (*CloudRecognitionServiceFailed)(int64_t id, int32_t count, const ErrorRecord *errors);
    void (*CloudRecognitionServiceInitialized)(int64_t id);
    void (*CloudRecognitionServiceResponseInterruption)(int64_t id, double suggestedInterval);
    void (*CloudRecognitionServiceResponseSuccessful)(int64_t id, int32_t recognized, const char *name, int32_t rating, const char *metadata);
    void (*CloudRecognitionServiceResponseFailed)(int64_t id, int32_t count, const ErrorRecord *errors);
    void (*TrackerInitializationError)(int64_t id, int32_t count, const ErrorRecord *errors);
    void (*ImageTrackerFinishedLoading)(int64_t id);
    void (*ErrorLoadingImageTracker)(int32_t id, int32_t count, const ErrorRecord *errors);
    void (*ObjectTrackerFinishedLoading)(int64_t id);
    void (*ErrorLoadingObjectTracker)(int64_t id, int32_t count, const ErrorRecord *errors);
    void (*IsArBridgeSupported)(int32_t availability);
    void (*OnCameraError)(int32_t count, const ErrorRecord *errors);
    void (*OnCameraOpened)(void);
    void (*CameraFrameAvailable)(const char *identifier, UnityFrame frame);
    void (*OnCameraReleased)(const char *identifier);
    void (*OnCameraReleaseFailed)(const char *identifier, int32_t count, const ErrorRecord *errors);
    void (*OnErrorRegisteringPlugin)(const char *identifier, int32_t count, const ErrorRecord *errors);
} CSharpFunctions;

typedef struct {
    char name[128];
    int isObject, isCylinder;
    float height, scale[3], circumferenceBase, circumferenceTop;
    int rating;
    char metadata[256];
} Entry;

typedef struct { Entry *entries; int count; } Collection;

typedef struct { int used; int64_t id; Collection collection; } Resource;

typedef struct {
    int used; int64_t id;
    Collection collection;
    double interval;
    int64_t lastRecognition;
    char recognized[MAX_TARGETS][128];
    int recognizedCount;
} Service;

typedef struct {
    int used, isObject;
    int64_t id, serviceId;
    int isCloud;
    uint32_t maximum;
    Collection collection;
    char heights[MAX_TARGETS][128];
    float heightValues[MAX_TARGETS];
    int heightCount;
} Tracker;

typedef struct { int used; char identifier[128]; int hasInputModule, requestsRendering; } Plugin;

typedef struct { char name[128]; int64_t from, to; Matrix pose; } SceneTarget;

static CSharpFunctions cs;
static pthread_mutex_t sdkMutex = PTHREAD_MUTEX_INITIALIZER;
static struct { void *context; } platform;
static char *licenseKey;
static int sdkRunning, cameraOpen;

static struct {
    float fov, surfaceAngle;
    Matrix view;
    int arBridge, cameraError, targetCount;
    SceneTarget targets[MAX_TARGETS];
} scene;

static Resource resources[MAX_ITEMS];
static Service services[MAX_ITEMS];
static Tracker trackers[MAX_ITEMS];
static Plugin plugins[MAX_ITEMS];

static int64_t frame, renderedFrameId = -1;
static struct { int has; int64_t id; ColorCameraFrameMetadata metadata; uint8_t *pixels; uint32_t size; } engineFrame;

static MarshalImageTarget imageTargets[MAX_TARGETS];
static MarshalObjectTarget objectTargets[MAX_TARGETS];
static uint32_t imageTargetCount, objectTargetCount;

static struct { int32_t position, focusMode, exposureMode, torchMode, resolution, camera2, camera2Level; float focusDistance, zoom; int poiX, poiY; } camera = { 0, 2, 2, 0, 0, 0, 0, 0.0f, 1.0f, 0, 0 };

static const char *availabilityNames[] = { "IndeterminateQueryFailed", "CheckingQueryOngoing", "Unsupported", "SupportedUpdateRequired", "Supported" };

static void reset_scene(void)
{
    memset(&scene, 0, sizeof scene);
    scene.fov = 60.0f;
    scene.arBridge = 2;
    for (int i = 0; i < 4; i++) scene.view.m[i * 5] = 1.0f;
}

__attribute__((constructor)) static void load_library(void) { reset_scene(); }

static int read_floats(char **save, float *out, int n)
{
    for (int i = 0; i < n; i++) {
        char *word = strtok_r(NULL, " \t\r\n", save);
        if (!word) return 0;
        out[i] = strtof(word, NULL);
    }
    return 1;
}

/* Stand-in only: names the scene file the camera films from now on, from frame 1 on the next
 * update. Returns 1 when it was read. */
int StandIn_LoadScene(const char *path)
{
    FILE *file = fopen(path, "r");
    reset_scene();
    frame = 0;
    renderedFrameId = -1;
    engineFrame.has = 0;
    if (!file) return 0;
    char line[2048];
    while (fgets(line, sizeof line, file)) {
        char *save, *word = strtok_r(line, " \t\r\n", &save);
        if (!word || word[0] == '#') continue;
        if (!strcmp(word, "fov")) read_floats(&save, &scene.fov, 1);
        else if (!strcmp(word, "surfaceangle")) read_floats(&save, &scene.surfaceAngle, 1);
        else if (!strcmp(word, "view")) read_floats(&save, scene.view.m, 16);
        else if (!strcmp(word, "camera")) scene.cameraError = (word = strtok_r(NULL, " \t\r\n", &save)) && !strcmp(word, "error");
        else if (!strcmp(word, "arbridge") && (word = strtok_r(NULL, " \t\r\n", &save))) {
            for (int i = 0; i < 5; i++) if (!strcmp(word, availabilityNames[i])) scene.arBridge = i;
        } else if (!strcmp(word, "target") && scene.targetCount < MAX_TARGETS) {
            SceneTarget *t = &scene.targets[scene.targetCount];
            char *name = strtok_r(NULL, " \t\r\n", &save), *from = strtok_r(NULL, " \t\r\n", &save), *to = strtok_r(NULL, " \t\r\n", &save);
            if (!name || !from || !to) continue;
            snprintf(t->name, sizeof t->name, "%s", name);
            t->from = atoll(from);
            t->to = atoll(to);
            if (read_floats(&save, t->pose.m, 16)) scene.targetCount++;
        }
    }
    fclose(file);
    return 1;
}

static int in_view(const SceneTarget *t) { return t->from <= frame && frame <= t->to; }

static const SceneTarget *find_in_view(const char *name)
{
    for (int i = 0; i < scene.targetCount; i++)
        if (in_view(&scene.targets[i]) && !strcmp(scene.targets[i].name, name)) return &scene.targets[i];
    return NULL;
}

static const Entry *find_entry(const Collection *c, const char *name, int isObject, int *index)
{
    for (int i = 0; i < c->count; i++) {
        if (!strcmp(c->entries[i].name, name) && c->entries[i].isObject == isObject) {
            if (index) *index = i;
            return &c->entries[i];
        }
    }
    return NULL;
}

static void error2(ErrorRecord *records, int code, const char *message, const char *cause)
{
    records[0] = (ErrorRecord){ code, "com.belledex.sdk", message };
    records[1] = (ErrorRecord){ code + 1, "com.belledex.sdk.io", cause };
}

/* Reads a collection file; returns 0 when it can't be read. */
static int load_collection(const char *path, Collection *c)
{
    FILE *file = fopen(path, "r");
    if (!file) return 0;
    char line[1024];
    c->entries = NULL;
    c->count = 0;
    while (fgets(line, sizeof line, file)) {
        char *save, *kind = strtok_r(line, " \t\r\n", &save), *name = strtok_r(NULL, " \t\r\n", &save);
        if (!kind || !name || kind[0] == '#') continue;
        Entry e;
        memset(&e, 0, sizeof e);
        snprintf(e.name, sizeof e.name, "%s", name);
        e.isObject = !strcmp(kind, "object");
        e.scale[2] = 1.0f;
        if (e.isObject ? !read_floats(&save, e.scale, 3) : !read_floats(&save, &e.height, 1) || !read_floats(&save, e.scale, 2)) continue;
        char *word;
        while ((word = strtok_r(NULL, " \t\r\n", &save))) {
            if (!strcmp(word, "cylinder")) {
                e.isCylinder = 1;
                read_floats(&save, &e.circumferenceBase, 1);
                read_floats(&save, &e.circumferenceTop, 1);
            } else if (!strcmp(word, "rating") && (word = strtok_r(NULL, " \t\r\n", &save))) {
                e.rating = atoi(word);
            } else if (!strcmp(word, "metadata")) {
                char *rest = strtok_r(NULL, "\r\n", &save);
                snprintf(e.metadata, sizeof e.metadata, "%s", rest ? rest : "");
                break;
            }
        }
        c->entries = realloc(c->entries, (c->count + 1) * sizeof(Entry));
        c->entries[c->count++] = e;
    }
    fclose(file);
    return 1;
}

static void copy_collection(Collection *dst, const Collection *src)
{
    dst->count = src->count;
    dst->entries = malloc((src->count + 1) * sizeof(Entry));
    memcpy(dst->entries, src->entries, src->count * sizeof(Entry));
}

static void free_collection(Collection *c)
{
    free(c->entries);
    c->entries = NULL;
    c->count = 0;
}

/* file:///android_asset/REL is REL under the StreamingAssets folder beside this library. */
static void resolve_path(const char *path, char *out, size_t size)
{
    const char *prefix = "file:///android_asset/";
    Dl_info info;
    if (strncmp(path, prefix, strlen(prefix)) == 0 && dladdr((void *)resolve_path, &info) && info.dli_fname) {
        char library[4096];
        snprintf(library, sizeof library, "%s", info.dli_fname);
        snprintf(out, size, "%s/StreamingAssets/%s", dirname(library), path + strlen(prefix));
    } else {
        snprintf(out, size, "%s", path);
    }
}

#define FIND(array, key) for (int i_ = 0; i_ < MAX_ITEMS; i_++) if (array[i_].used && array[i_].id == (key)) return &array[i_]; return NULL;
static Resource *find_resource(int64_t id) { FIND(resources, id) }
static Service *find_service(int64_t id) { FIND(services, id) }
static Tracker *find_tracker(int64_t id) { FIND(trackers, id) }

static void *new_slot(void *array, size_t size)
{
    for (int i = 0; i < MAX_ITEMS; i++) {
        int *used = (int *)((char *)array + i * size);
        if (!*used) {
            memset(used, 0, size);
            *used = 1;
            return used;
        }
    }
    return NULL;
}

static Plugin *find_plugin(const char *identifier)
{
    for (int i = 0; i < MAX_ITEMS; i++)
        if (plugins[i].used && !strcmp(plugins[i].identifier, identifier)) return &plugins[i];
    return NULL;
}

/* ------------------------------------------------------------------ platform, camera, rendering */

void UnityAndroidBindings_InitializeCSharpFunctions(const CSharpFunctions *functions) { cs = *functions; }
void UnityBelledexBindings_InitializeCSharpFunctions(const CSharpFunctions *functions) { cs = *functions; }

void *UnityAndroidBindings_InstantiatePlatform(void *context)
{
    platform.context = context;
    return &platform;
}

void *UnityAndroidBindings_GetSDKMutex(void) { return &sdkMutex; }

void UnityAndroidBindings_SetLicenseKey(const char *key)
{
    free(licenseKey);
    licenseKey = key ? strdup(key) : NULL;
}

void UnityAndroidBindings_Start(void) {}

void UnityAndroidBindings_InitializePlatformCamera(void)
{
    if (scene.cameraError) {
        ErrorRecord record = { 301, "com.belledex.sdk.camera", "The camera could not be opened" };
        cameraOpen = 0;
        cs.OnCameraError(1, &record);
    } else {
        cameraOpen = 1;
        cs.OnCameraOpened();
    }
}

void UnityAndroidBindings_DestroyPlatform(void)
{
    platform.context = NULL;
    cameraOpen = 0;
}

void UnityAndroidBindings_IsArBridgeSupported(void) { cs.IsArBridgeSupported(scene.arBridge); }

static int renderTargetTexture;
static uint32_t surfaceWidth, surfaceHeight;
void UnityAndroidBindings_SetOpenGLESRenderTargetTextureId(int texture) { renderTargetTexture = texture; }

void UnityAndroidBindings_SurfaceChanged(uint32_t width, uint32_t height)
{
    surfaceWidth = width;
    surfaceHeight = height;
}

static void render_event(int eventId)
{
    (void)eventId;
    renderedFrameId = engineFrame.has ? engineFrame.id : frame;
}

void *UnityAndroidBindings_GetRenderEventFunc(void) { return (void *)render_event; }
int64_t UnityBelledexBindings_GetRenderFrameId(void) { return renderedFrameId; }

void UnityAndroidBindings_SetCameraResolution(int32_t mode) { camera.resolution = mode; }
int32_t UnityAndroidBindings_GetCameraPosition(void) { return camera.position; }
void UnityAndroidBindings_SetCameraPosition(int32_t position) { camera.position = position; }
int32_t UnityAndroidBindings_IsFocusModeSupported(int32_t mode) { return mode >= 0 && mode <= 3; }
int32_t UnityAndroidBindings_GetFocusMode(void) { return camera.focusMode; }
void UnityAndroidBindings_SetFocusMode(int32_t mode) { camera.focusMode = mode; }
int32_t UnityAndroidBindings_IsExposureModeSupported(int32_t mode) { return mode >= 0 && mode <= 2; }
int32_t UnityAndroidBindings_GetExposureMode(void) { return camera.exposureMode; }
void UnityAndroidBindings_SetExposureMode(int32_t mode) { camera.exposureMode = mode; }
int32_t UnityAndroidBindings_IsManualFocusSupported(void) { return 1; }
float UnityAndroidBindings_GetManualFocusDistance(void) { return camera.focusDistance; }
void UnityAndroidBindings_SetManualFocusDistance(float distance) { camera.focusDistance = distance; }
float UnityAndroidBindings_GetMaximumZoomFactor(void) { return 8.0f; }
int32_t UnityAndroidBindings_IsZoomFactorSupported(float zoom) { return zoom >= 1.0f && zoom <= UnityAndroidBindings_GetMaximumZoomFactor(); }
float UnityAndroidBindings_GetZoomFactor(void) { return camera.zoom; }
void UnityAndroidBindings_SetZoomFactor(float zoom) { camera.zoom = zoom; }
int32_t UnityAndroidBindings_IsTorchModeSupported(int32_t mode) { return mode >= 0 && mode <= 2; }
int32_t UnityAndroidBindings_GetTorchMode(void) { return camera.torchMode; }
void UnityAndroidBindings_SetTorchMode(int32_t mode) { camera.torchMode = mode; }
int32_t UnityAndroidBindings_IsFocusPointOfInterestSupported(void) { return 1; }
void UnityAndroidBindings_FocusPointOfInterest(int32_t x, int32_t y) { camera.poiX = x; camera.poiY = y; }
int32_t UnityAndroidBindings_IsExposurePointOfInterestSupported(void) { return 1; }
void UnityAndroidBindings_ExposurePointOfInterest(int32_t x, int32_t y) { camera.poiX = x; camera.poiY = y; }
void UnityAndroidBindings_EnableCamera2(int32_t enabled) { camera.camera2 = enabled; }
void UnityAndroidBindings_SetCamera2SupportLevel(int32_t level) { camera.camera2Level = level; }

/* ------------------------------------------------------------------ SDK */

void UnityBelledexBindings_InstantiateBelledexNativeSDK(const char *key, void *platformComponent, void *mutex)
{
    (void)platformComponent;
    (void)mutex;
    UnityAndroidBindings_SetLicenseKey(key);
}

void UnityBelledexBindings_StartBelledexNativeSDK(int32_t arBridge, int32_t loggingEnabled, int32_t loggingLevel)
{
    (void)arBridge;
    (void)loggingEnabled;
    (void)loggingLevel;
    sdkRunning = 1;
}

void UnityBelledexBindings_StopBelledexNativeSDK(void) { sdkRunning = 0; }

void UnityBelledexBindings_DestroyBelledexNativeSDK(void)
{
    for (int i = 0; i < MAX_ITEMS; i++) {
        free_collection(&resources[i].collection);
        free_collection(&services[i].collection);
        free_collection(&trackers[i].collection);
    }
    memset(resources, 0, sizeof resources);
    memset(services, 0, sizeof services);
    memset(trackers, 0, sizeof trackers);
    memset(plugins, 0, sizeof plugins);
    engineFrame.has = 0;
}

static char *copy_string(const char *s) { return strdup(s); }
char *UnityBelledexBindings_GetSDKBuildConfiguration(void) { return copy_string("stand-in"); }
char *UnityBelledexBindings_GetSDKBuildNumber(void) { return copy_string("0"); }
char *UnityBelledexBindings_GetSDKBuildDate(void) { return copy_string(__DATE__); }
char *UnityBelledexBindings_GetSDKBuildVersion(void) { return copy_string("0.0.0"); }

/* ------------------------------------------------------------------ target collections */

void UnityBelledexBindings_InstantiateTargetCollectionResource(const char *path, int64_t id)
{
    char file[4096];
    resolve_path(path, file, sizeof file);
    Resource *r = find_resource(id);
    if (!r) r = new_slot(resources, sizeof(Resource));
    else free_collection(&r->collection);
    r->id = id;
    if (load_collection(file, &r->collection)) {
        cs.TargetCollectionResourceInitialized(id);
        return;
    }
    char cause[4200];
    snprintf(cause, sizeof cause, "Cannot read %s", file);
    ErrorRecord records[2];
    error2(records, 101, "The target collection resource could not be loaded", cause);
    r->used = 0;
    cs.TargetCollectionResourceFailed(id, 2, records);
}

void UnityBelledexBindings_DestroyTargetCollectionResource(int64_t id)
{
    Resource *r = find_resource(id);
    if (r) {
        free_collection(&r->collection);
        r->used = 0;
    }
}

/* ------------------------------------------------------------------ trackers */

static void parse_heights(Tracker *t, const char *heights)
{
    t->heightCount = 0;
    if (!heights) return;
    char *copy = strdup(heights), *cursor = copy;
    while (cursor && t->heightCount < MAX_TARGETS) {
        char *separator = strstr(cursor, "||");
        if (!separator) break;
        *separator = 0;
        char *value = separator + 2, *next = strstr(value, "||");
        if (next) *next = 0;
        snprintf(t->heights[t->heightCount], 128, "%s", cursor);
        t->heightValues[t->heightCount++] = strtof(value, NULL);
        cursor = next ? next + 2 : NULL;
    }
    free(copy);
}

/* Makes the tracker; reports an initialization error while the SDK is not running. */
static Tracker *new_tracker(int64_t trackerId)
{
    if (!sdkRunning) {
        ErrorRecord record = { 201, "com.belledex.sdk", "The SDK is not running" };
        cs.TrackerInitializationError(trackerId, 1, &record);
        return NULL;
    }
    Tracker *t = find_tracker(trackerId);
    if (t) free_collection(&t->collection);
    else t = new_slot(trackers, sizeof(Tracker));
    t->id = trackerId;
    return t;
}

static int start_collection_tracker(Tracker *t, int64_t resourceId, uint32_t maximum, int isObject)
{
    Resource *r = find_resource(resourceId);
    t->isObject = isObject;
    t->maximum = maximum;
    if (!r) {
        t->used = 0;
        return 0;
    }
    copy_collection(&t->collection, &r->collection);
    return 1;
}

static void tracker_load_failed(int64_t id, int isObject, int64_t resourceId)
{
    char cause[128];
    snprintf(cause, sizeof cause, "Target collection resource %lld is not loaded", (long long)resourceId);
    ErrorRecord records[2];
    error2(records, 111, "The tracker could not load its targets", cause);
    if (isObject) cs.ErrorLoadingObjectTracker(id, 2, records);
    else cs.ErrorLoadingImageTracker((int32_t)id, 2, records);
}

void UnityBelledexBindings_InstantiateImageTrackerWithTargetCollectionResource(int64_t trackerId, const char *heights, uint32_t maximum,
                                                                               int32_t rangeExtension, int32_t efficiency, int64_t resourceId)
{
    (void)rangeExtension;
    (void)efficiency;
    Tracker *t = new_tracker(trackerId);
    if (!t) return;
    parse_heights(t, heights);
    if (start_collection_tracker(t, resourceId, maximum, 0)) cs.ImageTrackerFinishedLoading(trackerId);
    else tracker_load_failed(trackerId, 0, resourceId);
}

void UnityBelledexBindings_InstantiateObjectTrackerWithTargetCollectionResource(int64_t trackerId, uint32_t maximum, int32_t efficiency, int64_t resourceId)
{
    (void)efficiency;
    Tracker *t = new_tracker(trackerId);
    if (!t) return;
    if (start_collection_tracker(t, resourceId, maximum, 1)) cs.ObjectTrackerFinishedLoading(trackerId);
    else tracker_load_failed(trackerId, 1, resourceId);
}

void UnityBelledexBindings_InstantiateImageTrackerWithCloudRecognitionService(int64_t trackerId, int64_t serviceId, const char *heights,
                                                                              int32_t rangeExtension, int32_t efficiency)
{
    (void)rangeExtension;
    (void)efficiency;
    Tracker *t = new_tracker(trackerId);
    if (!t) return;
    parse_heights(t, heights);
    t->isCloud = 1;
    t->serviceId = serviceId;
    t->maximum = MAX_TARGETS;
    if (find_service(serviceId)) {
        cs.ImageTrackerFinishedLoading(trackerId);
    } else {
        char cause[128];
        snprintf(cause, sizeof cause, "Cloud recognition service %lld is not initialized", (long long)serviceId);
        ErrorRecord records[2];
        error2(records, 111, "The tracker could not load its targets", cause);
        t->used = 0;
        cs.ErrorLoadingImageTracker((int32_t)trackerId, 2, records);
    }
}

static void destroy_tracker(int64_t trackerId)
{
    Tracker *t = find_tracker(trackerId);
    if (t) {
        free_collection(&t->collection);
        t->used = 0;
    }
}

void UnityBelledexBindings_DestroyImageTracker(int64_t trackerId) { destroy_tracker(trackerId); }
void UnityBelledexBindings_DestroyObjectTracker(int64_t trackerId) { destroy_tracker(trackerId); }

static int32_t recognitionTypes[MAX_ITEMS];
static Matrix alignmentPoses[MAX_ITEMS];

void UnityBelledexBindings_ChangeRecognitionType(int64_t trackerId, const char *targetName, int32_t recognitionType)
{
    (void)targetName;
    recognitionTypes[trackerId % MAX_ITEMS] = recognitionType;
}

void UnityBelledexBindings_UpdateAlignmentPose(int64_t trackerId, Matrix pose) { alignmentPoses[trackerId % MAX_ITEMS] = pose; }

static int recognized_by(const Service *s, const char *name)
{
    for (int i = 0; i < s->recognizedCount; i++)
        if (!strcmp(s->recognized[i], name)) return 1;
    return 0;
}

/* The targets of this frame: each tracker's targets in view, at most its maximum. */
static void collect_targets(void)
{
    imageTargetCount = objectTargetCount = 0;
    if (!sdkRunning) return;
    for (int k = 0; k < MAX_ITEMS; k++) {
        Tracker *t = &trackers[k];
        if (!t->used) continue;
        const Service *s = t->isCloud ? find_service(t->serviceId) : NULL;
        const Collection *c = s ? &s->collection : &t->collection;
        uint32_t count = 0;
        for (int i = 0; i < scene.targetCount && count < t->maximum; i++) {
            const SceneTarget *st = &scene.targets[i];
            int index;
            const Entry *e = in_view(st) ? find_entry(c, st->name, t->isObject, &index) : NULL;
            if (!e || (t->isCloud && !recognized_by(s, st->name))) continue;
            count++;
            if (t->isObject) {
                objectTargets[objectTargetCount++] = (MarshalObjectTarget){ index, t->id, e->name, st->pose, e->scale[0], e->scale[1], e->scale[2] };
                continue;
            }
            float height = e->height;
            for (int h = 0; h < t->heightCount; h++)
                if (!strcmp(t->heights[h], e->name)) height = t->heightValues[h];
            imageTargets[imageTargetCount++] = (MarshalImageTarget){ index, t->id, e->name, st->pose, e->scale[0], e->scale[1], height,
                                                                     e->isCylinder, e->circumferenceBase, e->circumferenceTop };
        }
    }
}

uint32_t UnityBelledexBindings_GetImageTargetCount(void)
{
    collect_targets();
    return imageTargetCount;
}

void UnityBelledexBindings_GetImageTargets(MarshalImageTarget *buffer) { memcpy(buffer, imageTargets, imageTargetCount * sizeof *buffer); }

uint32_t UnityBelledexBindings_GetObjectTargetCount(void)
{
    collect_targets();
    return objectTargetCount;
}

void UnityBelledexBindings_GetObjectTargets(MarshalObjectTarget *buffer) { memcpy(buffer, objectTargets, objectTargetCount * sizeof *buffer); }

float UnityBelledexBindings_GetFov(void) { return scene.fov; }
Matrix UnityBelledexBindings_GetViewMatrix(void) { return scene.view; }
float UnityBelledexBindings_GetCameraToSurfaceAngle(void) { return scene.surfaceAngle; }

static const float *translation(const SceneTarget *t) { return &t->pose.m[12]; }

float UnityBelledexBindings_ComputeCameraDistanceToTarget(const char *name, int64_t id)
{
    (void)id;
    const SceneTarget *t = find_in_view(name);
    if (!t) return -1.0f;
    const float *p = translation(t);
    return sqrtf(p[0] * p[0] + p[1] * p[1] + p[2] * p[2]);
}

float UnityBelledexBindings_ComputeDistanceBetweenTargets(const char *first, int64_t firstId, const char *second, int64_t secondId)
{
    (void)firstId;
    (void)secondId;
    const SceneTarget *a = find_in_view(first), *b = find_in_view(second);
    if (!a || !b) return -1.0f;
    const float *p = translation(a), *q = translation(b);
    return sqrtf((p[0] - q[0]) * (p[0] - q[0]) + (p[1] - q[1]) * (p[1] - q[1]) + (p[2] - q[2]) * (p[2] - q[2]));
}

/* ------------------------------------------------------------------ cloud recognition */

void UnityBelledexBindings_InstantiateCloudRecognitionService(const char *clientToken, const char *groupId, const char *targetCollectionId,
                                                              int32_t region, const char *customServerURL, int64_t id)
{
    (void)groupId;
    (void)region;
    ErrorRecord records[2];
    char file[4096], cause[4200];
    Collection collection = { NULL, 0 };
    if (!clientToken || !*clientToken) {
        error2(records, 121, "The cloud recognition service could not be initialized", "The client token is empty");
    } else if (!customServerURL || !*customServerURL) {
        error2(records, 121, "The cloud recognition service could not be initialized", "No server is reachable; set a custom server URL");
    } else {
        snprintf(file, sizeof file, "%s/%s", customServerURL, targetCollectionId);
        if (load_collection(file, &collection)) {
            Service *s = find_service(id);
            if (s) free_collection(&s->collection);
            else s = new_slot(services, sizeof(Service));
            s->id = id;
            s->collection = collection;
            cs.CloudRecognitionServiceInitialized(id);
            return;
        }
        snprintf(cause, sizeof cause, "The server has no target collection %s", file);
        error2(records, 121, "The cloud recognition service could not be initialized", cause);
    }
    cs.CloudRecognitionServiceFailed(id, 2, records);
}

static void recognize(Service *s)
{
    for (int i = 0; i < scene.targetCount; i++) {
        const Entry *e = in_view(&scene.targets[i]) ? find_entry(&s->collection, scene.targets[i].name, 0, NULL) : NULL;
        if (!e) continue;
        if (!recognized_by(s, e->name) && s->recognizedCount < MAX_TARGETS) snprintf(s->recognized[s->recognizedCount++], 128, "%s", e->name);
        cs.CloudRecognitionServiceResponseSuccessful(s->id, 1, e->name, e->rating, e->metadata);
        return;
    }
    cs.CloudRecognitionServiceResponseSuccessful(s->id, 0, "", 0, "");
}

void UnityBelledexBindings_Recognize(int64_t id)
{
    Service *s = find_service(id);
    if (s) {
        recognize(s);
        return;
    }
    char cause[128];
    snprintf(cause, sizeof cause, "Cloud recognition service %lld is not initialized", (long long)id);
    ErrorRecord records[2];
    error2(records, 131, "The recognition request failed", cause);
    cs.CloudRecognitionServiceResponseFailed(id, 2, records);
}

void UnityBelledexBindings_StartContinuousRecognition(double interval, int64_t id)
{
    Service *s = find_service(id);
    if (!s) {
        UnityBelledexBindings_Recognize(id);
        return;
    }
    if (interval < MIN_RECOGNITION_INTERVAL) {
        interval = MIN_RECOGNITION_INTERVAL;
        cs.CloudRecognitionServiceResponseInterruption(id, interval);
    }
    s->interval = interval;
    s->lastRecognition = frame;
}

void UnityBelledexBindings_StopContinuousRecognition(int64_t id)
{
    Service *s = find_service(id);
    if (s) s->interval = 0;
}

void UnityBelledexBindings_DestroyCloudRecognitionService(int64_t id)
{
    Service *s = find_service(id);
    if (s) {
        free_collection(&s->collection);
        s->used = 0;
    }
}

/* ------------------------------------------------------------------ plugins and frames */

static int has_input_plugin(void)
{
    for (int i = 0; i < MAX_ITEMS; i++)
        if (plugins[i].used && plugins[i].hasInputModule) return 1;
    return 0;
}

void UnityBelledexBindings_RegisterPlugin(const char *identifier, int32_t hasInputModule, int32_t requestsRendering)
{
    if (find_plugin(identifier)) {
        ErrorRecord record = { 401, "com.belledex.sdk.plugin", "A plugin with this identifier is already registered" };
        cs.OnErrorRegisteringPlugin(identifier, 1, &record);
        return;
    }
    Plugin *p = new_slot(plugins, sizeof(Plugin));
    snprintf(p->identifier, sizeof p->identifier, "%s", identifier);
    p->hasInputModule = hasInputModule;
    p->requestsRendering = requestsRendering;
    if (!hasInputModule) return;
    if (!cameraOpen) {
        ErrorRecord record = { 402, "com.belledex.sdk.camera", "The camera is not open and can't be released" };
        cs.OnCameraReleaseFailed(identifier, 1, &record);
        return;
    }
    cameraOpen = 0;
    cs.OnCameraReleased(identifier);
}

void UnityBelledexBindings_DeregisterPlugin(const char *identifier)
{
    Plugin *p = find_plugin(identifier);
    if (p) p->used = 0;
}

void UnityBelledexBindings_SetInputModuleCameraToSurfaceAngle(const char *identifier, float angle)
{
    (void)identifier;
    scene.surfaceAngle = angle;
}

static void set_engine_frame(int64_t id, const ColorCameraFrameMetadata *metadata, const void *pixels, uint32_t size)
{
    engineFrame.pixels = realloc(engineFrame.pixels, size ? size : 1);
    memcpy(engineFrame.pixels, pixels, size);
    engineFrame.size = size;
    engineFrame.id = id;
    engineFrame.metadata = *metadata;
    engineFrame.has = 1;
}

void UnityBelledexBindings_NotifyNewCameraFrame(const char *identifier, UnityFrame frame, int32_t invertFrame)
{
    (void)identifier;
    (void)invertFrame;
    if (frame.planeCount < 1) {
        cs.DebugLogError("A camera frame without planes was ignored");
        return;
    }
    const CameraFramePlane *plane = frame.planes;
    set_engine_frame(frame.frameId, &frame.colorMetadata, plane->data, plane->dataSize);
}

/* The camera films the frame id into a small RGBA picture, unless an input plugin gives the frames. */
static void film(void)
{
    if (has_input_plugin() || !cameraOpen) return;
    uint8_t pixels[FRAME_SIZE * FRAME_SIZE * 4];
    memset(pixels, (int)(frame & 0xff), sizeof pixels);
    ColorCameraFrameMetadata metadata = { scene.fov, FRAME_SIZE, FRAME_SIZE, camera.position, 5 /* RGBA */, 1, 0, 0, 0, 0, 0 };
    set_engine_frame(frame, &metadata, pixels, sizeof pixels);
}

void UnityAndroidBindings_Update(void)
{
    frame++;
    film();
    for (int i = 0; i < MAX_ITEMS; i++) {
        Service *s = &services[i];
        if (s->used && s->interval > 0 && frame - s->lastRecognition >= (int64_t)ceil(s->interval * FRAMES_PER_SECOND)) {
            s->lastRecognition = frame;
            recognize(s);
        }
    }
    if (!engineFrame.has) return;
    CameraFramePlane plane = { engineFrame.pixels, engineFrame.size, 4, engineFrame.metadata.width * 4 };
    UnityFrame out;
    memset(&out, 0, sizeof out);
    out.frameId = engineFrame.id;
    out.timestamp = engineFrame.id;
    out.colorMetadata = engineFrame.metadata;
    out.planes = &plane;
    out.sizeOfPlaneData = sizeof plane;
    out.planeCount = 1;
    for (int i = 0; i < MAX_ITEMS; i++)
        if (plugins[i].used && !plugins[i].hasInputModule) cs.CameraFrameAvailable(plugins[i].identifier, out);
}
