/*
 * Holds one native function pointer per managed callback in sequential layout, so native code can
 * read the struct field by field. It reaches native code as the IntPtr given to
 * InitializeCSharpFunctions.
 */
using System;
using System.Runtime.InteropServices;

namespace Belledex
{
    /// <summary>
    /// Field order fixes the offset of each pointer, so reordering, inserting or removing a field
    /// shifts every later callback into the wrong slot.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CSharpFunctions
    {
        public IntPtr DebugLogError;
        public IntPtr TargetCollectionResourceFailed;
        public IntPtr TargetCollectionResourceInitialized;
        public IntPtr CloudRecognitionServiceFailed;
        public IntPtr CloudRecognitionServiceInitialized;
        public IntPtr CloudRecognitionServiceResponseInterruption;
        public IntPtr CloudRecognitionServiceResponseSuccessful;
        public IntPtr CloudRecognitionServiceResponseFailed;
        public IntPtr TrackerInitializationError;
        public IntPtr ImageTrackerFinishedLoading;
        public IntPtr ErrorLoadingImageTracker;
        public IntPtr ObjectTrackerFinishedLoading;
        public IntPtr ErrorLoadingObjectTracker;
        public IntPtr IsArBridgeSupported;
        public IntPtr OnCameraError;
        public IntPtr OnCameraOpened;
        public IntPtr CameraFrameAvailable;
        public IntPtr OnCameraReleased;
        public IntPtr OnCameraReleaseFailed;
        public IntPtr OnErrorRegisteringPlugin;
    }
}
