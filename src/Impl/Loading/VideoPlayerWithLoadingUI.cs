/*
 * Switches between a loading panel and a video renderer when the object is enabled, and PlayMode
 * picks the path. In Unity video mode, OnEnable shows the loading panel and asks the VideoPlayer
 * to prepare after 0.4 seconds. When preparation completes, the callback keeps the panel up for at
 * least MinLoadingTime, fades it out, starts playback and fades the video in. In GIF mode, which
 * PlayMode returns, the renderer is shown at full alpha straight away.
 */
using System;
using Classes.Core;
using DG.Tweening;
using OldMoatGames;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Classes.Impl.Loading
{
    public class VideoPlayerWithLoadingUI : MonoBehaviour
    {
        public VideoPlayer VideoPlayer;
        public CanvasGroup VideoRendererRoot;
        public CanvasGroup LoadingRoot;
        public AnimatedGifPlayer GifPlayer;
        /// <summary>
        /// This is the minimum number of seconds the loading panel stays visible, counted in real
        /// time from loadingStartTime.
        /// </summary>
        public float MinLoadingTime = 1.0f;
        private bool isLoading = false;
        private float loadingStartTime;

        public enum VideoPlayMode
        {
            UnityVideoPlayer,
            GifPlayer
        }
        
        private static VideoPlayMode PlayMode => VideoPlayMode.GifPlayer;

        private void FadeCanvasGroup( CanvasGroup c, float from, float to, float time, Action onCompleted = null )
        {
            c.alpha = from;
            // SetUpdate(true) makes the fade run on unscaled time, so it still plays when
            // Time.timeScale is zero.
            c.DOFade( to, time ).SetUpdate( true ).OnComplete( () =>
            {
                onCompleted?.Invoke();
            } );
        }
        
        private void OnVideoPlayerError( VideoPlayer v, string message )
        {
            Debug.Log( "!!!!!!!!!!!!!!!! VIDEO PLAYER ERROR!!!!!!!!!!!" );
            Debug.Log( $"!!!!MESSAGE: {message}" );
        }

        private void OnVideoLoadingCompleted( VideoPlayer v )
        {
            // The handler unsubscribes first, so it runs only once for each subscription made in
            // OnEnable.
            v.prepareCompleted -= OnVideoLoadingCompleted;
            float now = Time.realtimeSinceStartup;
            float dif = now - this.loadingStartTime;
            // This is the wait still needed to reach the minimum. With MinLoadingTime 1.0 and
            // preparation done 0.7 seconds after loadingStartTime, stayTime is 0.3. If preparation
            // took 1.5 seconds, the negative result is clamped to 0 below.
            float stayTime = this.MinLoadingTime - dif;
            if ( stayTime < 0.0f )
            {
                stayTime = 0.0f;
            }
            GameScheduler.Schedule( stayTime, () =>
            {
                this.isLoading = false;
                float crossfadeTime = 0.2f;
                // The panel fades out over 0.2 seconds, then the renderer is activated, playback
                // starts, and the renderer fades in over 0.3 seconds.
                FadeCanvasGroup( this.LoadingRoot, 1.0f, 0.0f, crossfadeTime, () =>
                {
                    this.LoadingRoot.gameObject.SetActive( false );
                    this.VideoRendererRoot.gameObject.SetActive( true );
                    this.VideoPlayer.Play();
                    FadeCanvasGroup( this.VideoRendererRoot, 0.0f, 1.0f, 0.3f );
                } );
            } );
        }

        private void OnGifLoadError()
        {
            Debug.Log( "!!!!GIF LOAD ERROR!!!" );
        }
        
        private void OnGifReady()
        {
            this.GifPlayer.OnReady -= this.OnGifReady;
            // This uses the same minimum wait and crossfade as OnVideoLoadingCompleted, but is
            // triggered by the GIF player's OnReady event.
            float now = Time.realtimeSinceStartup;
            float dif = now - this.loadingStartTime;
            float stayTime = this.MinLoadingTime - dif;
            if ( stayTime < 0.0f )
            {
                stayTime = 0.0f;
            }
            GameScheduler.Schedule( stayTime, () =>
            {
                this.isLoading = false;
                float crossfadeTime = 0.2f;
                FadeCanvasGroup( this.LoadingRoot, 1.0f, 0.0f, crossfadeTime, () =>
                {
                    this.LoadingRoot.gameObject.SetActive( false );
                    this.VideoRendererRoot.gameObject.SetActive( true );
                    this.VideoPlayer.Play();
                    FadeCanvasGroup( this.VideoRendererRoot, 0.0f, 1.0f, 0.3f );
                } );
            } );
        }
        
        void OnEnable()
        {
            this.VideoPlayer.enabled = PlayMode == VideoPlayMode.UnityVideoPlayer;
            this.GifPlayer.enabled = PlayMode == VideoPlayMode.GifPlayer;
            
            if ( PlayMode == VideoPlayMode.UnityVideoPlayer )
            {
                this.isLoading = true;
                this.VideoRendererRoot.gameObject.SetActive( false );
                this.LoadingRoot.gameObject.SetActive( true );
                // This sets the starting state for this path: the panel is fully visible, and the
                // renderer is transparent and inactive until the crossfade.
                this.LoadingRoot.alpha = 1.0f;
                this.VideoRendererRoot.alpha = 0.0f;
                this.VideoPlayer.errorReceived += this.OnVideoPlayerError;
                GameScheduler.Schedule( 0.4f, () =>
                {
                    this.VideoPlayer.Prepare();
                    this.VideoPlayer.prepareCompleted += this.OnVideoLoadingCompleted;
                } );
                // The time is taken at enable, so the 0.4-second delay before Prepare counts
                // toward MinLoadingTime.
                loadingStartTime = Time.realtimeSinceStartup;
            }
            else
            {
                this.VideoRendererRoot.gameObject.SetActive( true );
                this.LoadingRoot.gameObject.SetActive( false );
                this.LoadingRoot.alpha = 0.0f;
                this.VideoRendererRoot.alpha = 1.0f;
            }
        }
    }
}
