namespace Belledex
{
    using UnityEngine;

    /// <summary>
    /// An IR Target (image recognition target) is a <see cref="Trackable"/> that represents a <see cref="Texture2D"/> which 
    /// is recognized and tracked by an <see cref="ImageTracker"/>.
    /// </summary>
    /// <seealso cref="ImageTracker"/>
    public class ImageTrackable : Trackable
    {
        /// <see cref="ScalingMode"/>
        [SerializeField, HideInInspector]
        private ScalingMode _scalingMode;

        /// <see cref="ScalingMode"/>
        public ScalingMode ScalingMode
        {
            get { return _scalingMode; }
            set { _scalingMode = value; }
        }

        /// <summary>
        /// Serialized event handler representing a delegate. Subscribe to it from the Inspector to be notified when the <see cref="ImageTrackable"/> has been recognized.
        /// </summary>
        [HideInInspector] public OnImageRecognizedEvent OnImageRecognized = new OnImageRecognizedEvent();
        /// <summary>
        /// Serialized event handler representing a delegate. Subscribe to it from the Inspector to be notified when the <see cref="ImageTrackable"/> has been lost.
        /// </summary>
        [HideInInspector] public OnImageLostEvent OnImageLost = new OnImageLostEvent();

        /// <summary>
        /// Serializable <see cref="UnityEvent"/> with an <see cref="ImageTarget"/> parameter
        /// </summary>
        [System.Serializable]
        public class OnImageRecognizedEvent : UnityEngine.Events.UnityEvent<ImageTarget> { }
        /// <summary>
        /// Serializable <see cref="UnityEvent"/> with an <see cref="ImageTarget"/> parameter
        /// </summary>
        [System.Serializable]
        public class OnImageLostEvent : UnityEngine.Events.UnityEvent<ImageTarget> { }

        private TargetPreviewRenderer _previewRenderer;

        /// <summary>
        /// The native target is passed on as an ImageTarget, so listeners receive null if it is any
        /// other RecognizedTarget type.
        /// </summary>
        internal override void OnTargetRecognized( RecognizedTarget recognizedTarget )
        {
            OnImageRecognized.Invoke( recognizedTarget as ImageTarget );
        }

        internal override void OnTargetLost( RecognizedTarget lostTarget )
        {
            OnImageLost.Invoke( lostTarget as ImageTarget );
        }

        internal Texture2D Preview
        {
            // Null when no preview renderer exists or it has been destroyed.
            get { return _previewRenderer != null ? _previewRenderer.Preview : null; }
        }

        /// <summary>
        /// Editor preview for a flat target. At most one preview renderer exists per trackable, and
        /// it is reused across calls.
        /// </summary>
        internal void ShowImagePreview( Texture2D preview, int physicalHeight )
        {
            // Destroy the existing renderer when it's of the wrong type. This can happen when TargetType was changed from planar to cylindrical (when using a cylindrical target).
            if (_previewRenderer == null || _previewRenderer is TargetCylinderPreviewRenderer)
            {
                HidePreview();

                GameObject go = new GameObject( "TargetPreviewRenderer" );
                // HideAndDontSave keeps the helper object out of the hierarchy and out of saved
                // scenes, so it goes away only through HidePreview.
                go.hideFlags = HideFlags.HideAndDontSave;

                _previewRenderer = go.AddComponent<TargetPreviewRenderer>();
                _previewRenderer.Initialize( this );
            }

            _previewRenderer.Preview             = preview;
            _previewRenderer.ImageTargetHeight   = physicalHeight;
        }

        /// <summary>
        /// TargetCylinderPreviewRenderer derives from TargetPreviewRenderer, so one field holds
        /// either kind. The cast decides whether the current renderer can be reused.
        /// </summary>
        internal void ShowCylinderPreview( Texture2D preview, int physicalHeight, float circumferenceBase, float circumferenceTop )
        {
            TargetCylinderPreviewRenderer cylindricalPreviewRenderer = _previewRenderer as TargetCylinderPreviewRenderer;
            // Create a new preview renderer when the type is wrong.
            if (cylindricalPreviewRenderer == null)
            {
                HidePreview();

                GameObject renderObject = new GameObject( "TargetCylinderPreviewRenderer" );
                renderObject.hideFlags = HideFlags.HideAndDontSave;

                cylindricalPreviewRenderer = renderObject.AddComponent<TargetCylinderPreviewRenderer>();
                cylindricalPreviewRenderer.Initialize( this );
                _previewRenderer = cylindricalPreviewRenderer;
            }

            cylindricalPreviewRenderer.Preview              = preview;
            cylindricalPreviewRenderer.ImageTargetHeight    = physicalHeight;
            cylindricalPreviewRenderer.CircumferenceBase    = circumferenceBase;
            cylindricalPreviewRenderer.CircumferenceTop     = circumferenceTop;
            // The mesh is rebuilt only after all three dimensions are set, so it uses the new
            // height and both circumferences together.
            cylindricalPreviewRenderer.UpdateCylinderMesh();
        }

        internal void HidePreview()
        {
            if ( _previewRenderer != null )
            {
                // DestroyImmediate also works in edit mode, where Destroy is not allowed.
                // Afterwards Unity's null check reports the field as null, and the Show methods
                // rely on that to create a fresh renderer.
                DestroyImmediate( _previewRenderer.gameObject );
            }
        }
    }
}
