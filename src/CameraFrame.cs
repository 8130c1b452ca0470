using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Belledex
{
    /// <summary>
    /// Managed view of one color frame. The plane list is stored by reference, so ColorData returns
    /// the caller's list, not a copy.
    /// </summary>
    public class CameraFrame
    {
        private readonly long                         _frameId;
        private readonly long                         _colorTimestamp;
        private readonly ColorCameraFrameMetadata     _colorMetadata;
        private readonly List<CameraFramePlane>       _colorData;

        /// <summary>
        /// Only the pose constructor sets Matrix; otherwise it stays all zeros. Read it only when
        /// _hasPose is true.
        /// </summary>
        internal readonly bool                        _hasPose;
        internal readonly Matrix                      Matrix;

        /// <summary>
        /// The frames id
        /// </summary>
        public long FrameId { get { return _frameId; } }
        /// <summary>
        /// The color frames timestamp
        /// </summary>
        public long ColorTimestamp { get { return _colorTimestamp; } }
        /// <summary>
        /// The color frames metadata.
        /// </summary>
        public ColorCameraFrameMetadata ColorMetadata { get { return _colorMetadata; } }
        /// <summary>
        /// The color frames data.
        /// </summary>
        public List<CameraFramePlane> ColorData { get { return _colorData; } }

        /// <summary>
        /// Creates a new CameraFrame without a pose
        /// </summary>
        /// <param name="frameId">The frame id</param>
        /// <param name="colorTimestamp">The color frames timestamp</param>
        /// <param name="colorMetadata">Color specific metadata</param>
        /// <param name="colorData">The color frames data</param>
        public CameraFrame(long frameId, long colorTimestamp, ColorCameraFrameMetadata colorMetadata, List<CameraFramePlane> colorData)
        {
            _frameId        = frameId;
            _colorTimestamp = colorTimestamp;
            _colorMetadata  = colorMetadata;
            _colorData      = colorData;
            _hasPose        = false;
        }

        /// <summary>
        /// Creates a new CameraFrame with a pose
        /// </summary>
        /// <param name="frameId">The frame id</param>
        /// <param name="colorTimestamp">The color frames timestamp</param>
        /// <param name="colorMetadata">Color specific metadata</param>
        /// <param name="colorData">The color frames data</param>
        /// <param name="pose">The pose as supported by Unity's XR Plugin Architecture</param>
        public CameraFrame(long frameId, long colorTimestamp, ColorCameraFrameMetadata colorMetadata, List<CameraFramePlane> colorData, Matrix4x4 pose)
        {
            _frameId = frameId;
            _colorTimestamp = colorTimestamp;
            _colorMetadata = colorMetadata;
            _colorData = colorData;
            _hasPose = true;

            // Transposes Unity's Matrix4x4: field mRC takes pose.mCR, for example m01 = pose.m10.
            // Unity's translation column m03, m13, m23 therefore lands in m30, m31, m32.
            Matrix = new Matrix
            {
                m00 = pose.m00, m01 = pose.m10, m02 = pose.m20, m03 = pose.m30,
                m10 = pose.m01, m11 = pose.m11, m12 = pose.m21, m13 = pose.m31,
                m20 = pose.m02, m21 = pose.m12, m22 = pose.m22, m23 = pose.m32,
                m30 = pose.m03, m31 = pose.m13, m32 = pose.m23, m33 = pose.m33
            };
        }

        internal CameraFrame(UnityFrame unityFrame)
        {
            _frameId = unityFrame.FrameId;
            _colorTimestamp = unityFrame.Timestamp;
            _colorMetadata = unityFrame.ColorMetadata;
            // A PlaneCount of zero yields an empty list; a negative count throws from the List
            // constructor.
            _colorData = new List<CameraFramePlane>(unityFrame.PlaneCount);

            for (int i = 0; i < unityFrame.PlaneCount; i++)
            {
                // Plane i is read at Planes + i * SizeOfPlaneData, computed in long so the offset
                // cannot overflow an int. With 32-byte records, plane 2 starts at byte 64. Only
                // the struct is copied; Data still points at native pixel memory.
                var framePlane = (CameraFramePlane)Marshal.PtrToStructure((System.IntPtr)((long)unityFrame.Planes + (i * (long)unityFrame.SizeOfPlaneData)), typeof(CameraFramePlane));
                _colorData.Add(framePlane);
            }
        }
    }
}
