// Stand-in for XNA's Microsoft.Xna.Framework.Media.Video and VideoPlayer, the video renderer.
// MonoGame DesktopGL has no video playback (its Video and VideoPlayer throw
// NotImplementedException), so these plain stand-ins are compiled into the engine, whose
// VideoPlayerScreen binds to them rather than to MonoGame's. A Video is read from the asset the
// content pipeline builds (length and size; the picture is not decoded); the player "plays" it
// for its length in real time and shows a blank frame, without sound.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    internal sealed class Video : IDisposable
    {
        public TimeSpan Duration { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        internal Texture2D BlankFrame { get; private set; }

        public void Dispose()
        {
            BlankFrame.Dispose();
        }

        /// <summary>
        /// Reads what the pipeline's VideoWriter wrote: file name, length in milliseconds, width,
        /// height, frame rate and soundtrack type.
        /// </summary>
        internal sealed class Reader : ContentTypeReader<Video>
        {
            protected override Video Read(ContentReader input, Video existingInstance)
            {
                input.ReadObject<string>();
                Video video = new Video();
                video.Duration = TimeSpan.FromMilliseconds(input.ReadObject<int>());
                video.Width = input.ReadObject<int>();
                video.Height = input.ReadObject<int>();
                input.ReadObject<float>();
                input.ReadObject<int>();

                IGraphicsDeviceService graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
                video.BlankFrame = new Texture2D(graphics.GraphicsDevice, video.Width, video.Height);
                video.BlankFrame.SetData(new Color[video.Width * video.Height]);
                return video;
            }
        }
    }

    internal sealed class VideoPlayer
    {
        /// <summary>
        /// Video assets name MonoGame's reader; they are read as the stand-in Video instead.
        /// </summary>
        static VideoPlayer()
        {
            ContentTypeReaderManager.AddTypeCreator("Microsoft.Xna.Framework.Content.VideoReader", () => new Video.Reader());
        }

        Video video;
        readonly Stopwatch playTime = new Stopwatch();

        public MediaState State
        {
            get { return playTime.IsRunning && playTime.Elapsed < video.Duration ? MediaState.Playing : MediaState.Stopped; }
        }

        public void Play(Video video)
        {
            this.video = video;
            playTime.Restart();
        }

        public void Stop()
        {
            playTime.Reset();
        }

        public Texture2D GetTexture()
        {
            return video.BlankFrame;
        }
    }
}
