/*
 * Renders the jam screen: a background texture, a star effect, and live audio waveforms drawn as
 * line strips on top. LoadContent must run first, because it loads the texture and creates the
 * shared BasicEffect whose projection CalculatePositions sets. Each frame, Update advances the
 * drummer and derives the motion-blur amount from its intensity. Draw then wraps the whole frame
 * in the base class's motion blur and sprite batch, and breaks into the batch to draw one waveform
 * per active microphone and per supplied buffer. Samples are 16-bit values read two bytes at a
 * time in host byte order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;
using CalypsoEngineGraphics;
using JamStudio.Screen;
using Microsoft.Xna.Framework.Media;
using CalypsoEngine;
using Microsoft.Xna.Framework.Input;
using JamStudio.Recording;
using Microsoft.Xna.Framework.Input.Touch;

namespace JamStudio
{
    class DrawManager : CalypsoEngineGraphics.DrawManager
    {
        static BasicEffect effect;
        static bool bigEndian = !BitConverter.IsLittleEndian;
        /// <summary>
        /// Rebuilt for every waveform drawn and sized to that buffer's sample count.
        /// </summary>
        static VertexPositionColor[] vertexPosColor;
        public static DrummerCharacter drummer1;
        static Texture2D jamSpace;
        static Star star = new Star();

        public static void CalculatePositions()
        {
            // The half-pixel shift lines vertices up with pixel centres. Passing Bottom before Top
            // makes Y grow downward, matching the screen coordinates the waveform vertices use.
            effect.Projection = Matrix.CreateTranslation(-0.5f, -0.5f, 0) *
                                 Matrix.CreateOrthographicOffCenter
                                   (DrawManager.GraphicsDevice.Viewport.Bounds.Left,
                                    DrawManager.GraphicsDevice.Viewport.Bounds.Right,
                                    DrawManager.GraphicsDevice.Viewport.Bounds.Bottom,
                                    DrawManager.GraphicsDevice.Viewport.Bounds.Top,
                                    -1, 1);
        }

        public static void LoadContent(ContentManager Content, GraphicsDevice graphicsDevice)
        {
            CalypsoEngineGraphics.DrawManager.LoadContent(Content, graphicsDevice);

            jamSpace = Content.Load<Texture2D>("Textures/JamSpace");

            effect = new BasicEffect(DrawManager.GraphicsDevice);
            CalculatePositions();

            star.LoadContent(Content);
        }

        public static void Update(GameTime gameTime)
        {
            if (drummer1 != null)
            {
                drummer1.Update(gameTime);
                if (!JamStudioGameplayScreen.PsychedelicMode && SettingsJ.Instance.motionBlur)
                {
                    // Set only when psychedelic mode is off and motion blur is enabled; otherwise
                    // blur keeps whatever value it had. For example, an intensity of 50 gives 55.
                    blur = (byte)(1.1f * drummer1.Intensity);
                }
            }
        }

        private static void DrawWaveform(byte[] echoBuffer)
        {
            if (echoBuffer != null)
            {
                // Each 16-bit sample takes two bytes, so a 1024-byte buffer gives 512 vertices and
                // 511 line segments.
                int numSamples = echoBuffer.Length / 2;

                vertexPosColor = new VertexPositionColor[numSamples];

                for (int i = 0; i < numSamples; i++)
                {
                    vertexPosColor[i] = new VertexPositionColor(new Vector3(), Color.White);
                }

                int waveX = Functions.PercentOfWidth(0.185);
                int waveY = Functions.PercentOfHeight(0.205);

                for (int i = 0; i < echoBuffer.Length; i += 2)
                {
                    int index = i / 2;
                    // Spreads the vertices evenly across a strip PercentOfWidth(0.206) wide that
                    // starts to the right of centre.
                    vertexPosColor[index].Position.X = Functions.CenterX + waveX + index * ((float)Functions.PercentOfWidth(0.206) / numSamples);
                    // The baseline drifts down by PercentOfHeight(0.013) across the strip. A
                    // full-scale positive sample lifts the point by half of waveY, and a negative
                    // one lowers it.
                    vertexPosColor[index].Position.Y = Functions.PercentOfHeight(0.418) + (float)Functions.PercentOfHeight(0.013) * index / numSamples - (float)ReadSample(echoBuffer, i) / (float)short.MaxValue * (waveY / 2);

                }

                // Applies the projection from CalculatePositions before the raw vertices are
                // drawn.
                effect.CurrentTechnique.Passes[0].Apply();

                DrawFunctions.DrawUserPrimitives(GraphicsDevice, PrimitiveType.LineStrip, vertexPosColor, 0, vertexPosColor.Length - 1);
            }
        }

        private static void DrawWaveforms(List<byte[]> waveformData)
        {
            // Ends the caller's sprite batch and restarts it with alpha blending; the final End in
            // Draw closes this new batch.
            DrawManager.spriteBatch.End();
            DrawManager.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            foreach (MicrophoneWrapper microphone in MicrophoneManager.MicrophoneList)
            {
                if (microphone.IsActive)
                {
                    DrawWaveform(microphone.MicSamples);
                }
            }

            // Recorded buffers are optional; when this is null, microphones still draw.
            if (waveformData != null)
            {
                foreach (byte[] echoBuffer in waveformData)
                {
                    DrawWaveform(echoBuffer);
                }
            }

        }

        private static short ReadSample(byte[] buffer, int index)
        {
            // Rejects odd offsets so every read starts on a sample boundary.
            if (index % 2 != 0)
                throw new ArgumentException("index");
            if (index >= buffer.Length)
                throw new ArgumentOutOfRangeException("index");

            short result = 0;

            if (bigEndian)
            {
                // Example: bytes 0x12 then 0x34 give 0x1234 here, while the little-endian branch
                // gives 0x3412.
                result = (short)((buffer[index] << 8) | (buffer[index + 1] & 255));
            }
            else
            {
                result = (short)((buffer[index] & 255) | (buffer[index + 1] << 8));
            }

            return result;
        }

        public static void Draw(List<byte[]> waveformData, GameTime gameTime)
        {
            // The order matters: blur begins before any drawing, and EndMotionBlur comes after the
            // waveforms but before DrawBasic and the final End.
            DrawManager.BeginMotionBlur();

            DrawManager.spriteBatch.Begin();
            DrawFunctions.Draw(DrawManager.spriteBatch, jamSpace, new Rectangle(Functions.CenterX - GameConstants.Instance().ScreenWidth / 2, 0,
                GameConstants.Instance().ScreenWidth, GameConstants.Instance().ScreenHeight), Color.White);
            star.Draw(DrawManager.spriteBatch, gameTime);
            DrawWaveforms(waveformData);
            DrawManager.EndMotionBlur();
            DrawManager.DrawBasic(gameTime);
            DrawManager.spriteBatch.End();
        }
    }
}
