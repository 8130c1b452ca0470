// The host's part of a Unity scene with the plug-in: creates what the scene would hold, subscribes a
// printing line to each public event, names the scene the stand-in camera films, and runs its frames.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Belledex;
using UnityEngine;

[DllImport("UnityAndroidBridge")]
static extern int StandIn_LoadScene(string path);

// Prefixes each line with Time.frameCount right-aligned in two characters, so frame 3 prints as
// "[frame  3] ..." and frame 12 as "[frame 12] ...". Every listener below prints through it.
void Say(string line) => Console.WriteLine($"[frame {Time.frameCount,2}] {line}");
// Reads the trackable GameObject's world position when the event fires and formats it with
// Vector3.ToString.
string Position(Component trackable) => trackable.transform.position.ToString();

StandIn_LoadScene(Path.Combine(Application.streamingAssetsPath, "scene.txt"));

// The SDK object, with its AR camera and a live preview of a static image.
var cameraObject = new GameObject("AR Camera");
var arCamera = cameraObject.AddComponent<Camera>();
var sdkObject = new GameObject("Belledex SDK");
// Kept inactive so that BelledexSDK.Awake, which reads the license key and AR camera and looks up
// the LivePreview on this object, runs only at SetActive(true), once all three are in place.
sdkObject.SetActive(false);
var sdk = sdkObject.AddComponent<BelledexSDK>();
// The key is handed to the native SDK as given; an unset variable becomes an empty string rather
// than null.
sdk.LicenseKey = Environment.GetEnvironmentVariable("BELLEDEX_LICENSE_KEY") ?? "";
sdk.ARCamera = arCamera;
var livePreview = sdkObject.AddComponent<LivePreview>();
livePreview.LivePreviewMode = LivePreviewMode.StaticImage;
livePreview.StaticImage = new Texture2D(64, 48);
// DeviceCamera and the SDK's events exist from construction, so listeners can be attached before
// Awake runs.
sdk.DeviceCamera.OnCameraOpened.AddListener(() => Say("Device camera opened"));
sdk.DeviceCamera.OnCameraError.AddListener(error => Say($"Device camera error: {error.Message}"));
sdk.OnArBridgeAvailabilityChecked.AddListener(availability => Say($"AR bridge availability: {availability}"));
sdkObject.SetActive(true);
// The build properties read SyteTec, which Awake assigns, so this line must come after the SDK
// object is activated.
Say($"SDK started: version {BelledexSDK.BuildVersion}, build {BelledexSDK.BuildNumber} ({BelledexSDK.BuildConfiguration}), {BelledexSDK.BuildDate}");

// Parents the new GameObject under the given one, so each trackable becomes a child of its
// tracker's object.
T AddChild<T>(GameObject parent, string name) where T : Component, new()
{
    var child = new GameObject(name);
    child.transform.SetParent(parent.transform);
    return child.AddComponent<T>();
}

void Watch(Tracker tracker, string name)
{
    tracker.OnTargetsLoaded.AddListener(() => Say($"{name}: targets loaded"));
    tracker.OnErrorLoadingTargets.AddListener(error => Say($"{name}: error loading targets: {error.Message}"));
    tracker.OnInitializationError.AddListener(error => Say($"{name}: initialization error: {error.Message}"));
}

// Shared by every WatchImage handler: it is set whenever a target named poster is recognized, and
// the can-to-poster distance is printed only once it is set.
ImageTarget poster = null;
ImageTrackable WatchImage(ImageTracker tracker, string targetName)
{
    var trackable = AddChild<ImageTrackable>(tracker.gameObject, targetName);
    trackable.TargetName = targetName;
    trackable.OnImageRecognized.AddListener(target =>
    {
        // F2 keeps two decimals, so a distance of 1.2345 prints as 1.23.
        Say($"Image recognized: {target.Name} (height {target.PhysicalHeight}, {target.TargetType}) at {Position(trackable)}, {target.GetDistanceToCamera():F2} from the camera");
        if (target.Name == "poster") poster = target;
        else if (poster != null && target.Name == "can") Say($"  {target.Name} is {target.GetDistanceTo(poster):F2} from poster");
    });
    trackable.OnImageLost.AddListener(target => Say($"Image lost: {target.Name}"));
    return trackable;
}

// An image tracker on a target collection, with two trackables.
var imageTrackerObject = new GameObject("Image Tracker");
// Same order as the SDK object: the tracker is configured, watched and given its trackables while
// inactive, then activated last.
imageTrackerObject.SetActive(false);
var imageTracker = imageTrackerObject.AddComponent<ImageTracker>();
imageTracker.TargetCollectionResource = new TargetCollectionResource { TargetPath = "targets.txt" };
// Two concurrent targets let poster and can be tracked together.
imageTracker.MaximumNumberOfConcurrentTrackableTargets = 2;
imageTracker.TargetCollectionResource.OnFinishLoading.AddListener(() => Say("targets.txt loaded"));
imageTracker.TargetCollectionResource.OnErrorLoading.AddListener(error => Say($"targets.txt: {error.Message}"));
Watch(imageTracker, "Image tracker");
WatchImage(imageTracker, "poster");
WatchImage(imageTracker, "can");
imageTrackerObject.SetActive(true);

// An object tracker with one trackable.
var objectTrackerObject = new GameObject("Object Tracker");
objectTrackerObject.SetActive(false);
var objectTracker = objectTrackerObject.AddComponent<ObjectTracker>();
objectTracker.TargetCollectionResource = new TargetCollectionResource { TargetPath = "objects.txt" };
objectTracker.TargetCollectionResource.OnFinishLoading.AddListener(() => Say("objects.txt loaded"));
objectTracker.TargetCollectionResource.OnErrorLoading.AddListener(error => Say($"objects.txt: {error.Message}"));
Watch(objectTracker, "Object tracker");
var chair = AddChild<ObjectTrackable>(objectTrackerObject, "chair");
chair.TargetName = "chair";
chair.OnObjectRecognized.AddListener(target => Say($"Object recognized: {target.Name} (scale {target.Scale}) at {Position(chair)}"));
chair.OnObjectLost.AddListener(target => Say($"Object lost: {target.Name}"));
objectTrackerObject.SetActive(true);

// An image tracker on a cloud recognition service; a folder of the example plays the server.
var cloudTrackerObject = new GameObject("Cloud Tracker");
cloudTrackerObject.SetActive(false);
var cloudTracker = cloudTrackerObject.AddComponent<ImageTracker>();
cloudTracker.TargetSourceType = TargetSourceType.CloudRecognitionService;
// CloudRecognitionService.OnEnable hands these fields, with Region left at 0, to
// SyteTec.InstantiateCloudRecognitionService.
var cloud = cloudTracker.CloudRecognitionService = new CloudRecognitionService
{
    ClientToken = "example-client-token",
    GroupId = "example-group",
    TargetCollectionId = "gallery.txt",
    CustomServerURL = Path.Combine(Application.streamingAssetsPath, "cloud-server"),
};
cloud.OnInitialized.AddListener(() => Say("Cloud recognition service initialized"));
cloud.OnInitializationError.AddListener(error => Say($"Cloud recognition service: {error.Message}"));
// Info and Metadata are indexed only when Recognized is true; a response lacking one of these keys
// would throw KeyNotFoundException from the dictionary indexer.
cloud.OnRecognitionResponse.AddListener(response => Say(response.Recognized
    ? $"Cloud response: {response.Info["name"]} (rating {response.Info["rating"]}) {response.Metadata["metadata"]}"
    : "Cloud response: nothing recognized"));
cloud.OnRecognitionError.AddListener(error => Say($"Cloud recognition error: {error.Message}"));
cloud.OnInterruption.AddListener(interval => Say($"Cloud recognition interrupted, suggested interval {interval}s"));
Watch(cloudTracker, "Cloud tracker");
WatchImage(cloudTracker, "*");
cloudTrackerObject.SetActive(true);

// A plugin that receives the device camera's frames.
var plugin = new FrameCounter();
// PluginManager is created in Awake, so plugins can be registered only after the SDK object is
// active.
sdk.RegisterPlugin(plugin);

// Nothing is returned here; the answer reaches OnArBridgeAvailabilityChecked through
// OnArBridgeEnabledCheckFinished.
sdk.CheckArBridgeAvailability();
for (int frame = 1; frame <= 16; frame++)
{
    Host.RunFrame();
    if (frame == 11)
    {
        // A single request during the loop; its answer or failure is printed by the listeners on
        // cloud.
        cloud.Recognize();
    }
}
// Frames counts each CameraFrameAvailable call on the plugin; both zoom values come from the
// platform bridge.
Say($"{plugin.Frames} camera frames reached the plugin; device camera zoom {sdk.DeviceCamera.ZoomLevel} of {sdk.DeviceCamera.MaxZoomLevel}");
sdk.DeregisterPlugin(plugin);

// OnDestroy destroys the live preview, stops the native SDK and the bridge, then destroys the
// native SDK and the platform.
UnityEngine.Object.Destroy(sdkObject);
Say("SDK stopped");

class FrameCounter : Plugin
{
    public FrameCounter() : base("example.frame-counter", false, false) { }

    public int Frames { get; private set; }

    public override void CameraFrameAvailable(CameraFrame cameraFrame) => Frames++;
}
