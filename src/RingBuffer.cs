namespace Belledex
{
    using UnityEngine;

    /// <summary>
    /// Keeps copies of the last few camera textures, each under its frame id, so the texture of the
    /// frame the native side renders can be shown.
    /// </summary>
    internal class RingBuffer
    {
        private const int Size = 3;

        private readonly RenderTexture[] _textures = new RenderTexture[ Size ];
        private readonly ulong[] _frameIds = new ulong[ Size ];
        private int _count;
        private int _next;

        /// <summary>
        /// Makes new textures of that size; the ones held before are dropped.
        /// </summary>
        internal void SetSize( int width, int height )
        {
            for ( int i = 0; i < Size; i++ )
            {
                if ( _textures[i] != null )
                {
                    Object.Destroy( _textures[i] );
                }
                _textures[i] = new RenderTexture( width, height, 0 );
            }
            _count = 0;
            _next = 0;
        }

        internal void AddTexture( ulong frameId, Texture texture )
        {
            Graphics.Blit( texture, _textures[_next] );
            _frameIds[_next] = frameId;
            _next = ( _next + 1 ) % Size;
            _count = System.Math.Min( _count + 1, Size );
        }

        /// <summary>
        /// The texture added last, or null while none is held.
        /// </summary>
        internal RenderTexture GetLatestTexture()
        {
            return _count == 0 ? null : _textures[( _next + Size - 1 ) % Size];
        }

        /// <summary>
        /// The texture of that frame, or null when it is no longer held.
        /// </summary>
        internal RenderTexture GetTexture( ulong frameId )
        {
            for ( int i = 0; i < _count; i++ )
            {
                if ( _frameIds[i] == frameId )
                {
                    return _textures[i];
                }
            }
            return null;
        }
    }
}
