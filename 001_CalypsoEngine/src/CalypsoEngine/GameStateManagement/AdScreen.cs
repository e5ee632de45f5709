using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CalypsoEngine;

#if !WINDOWS_PHONE && !MONO
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endif

using CalypsoHelper;
using CalypsoEngine.GameStateManagement;
using M = System.Math;

namespace CalypsoEngine.GameStateManagement
    {
    public class AdScreen : MenuScreen
        {
        // Used to determine the ad and video played in AdScreen
        public struct Ad
            {
            #region Variables
            public string MenuItem;
            public string ImageName;
            public string VideoName;
            #endregion

            public Ad(string menuItem, string imageName, string videoName)
                {
                this.MenuItem = menuItem;
                this.ImageName = imageName;
                this.VideoName = videoName;
                }
            }

        #region Variables
        protected ContentManager localContentManager;
        protected List<Texture2D> screenTexturesList = new List<Texture2D>();
        List<Ad> adList;
        protected volatile int LastLoaded = -1;

        int currentAd;

        Cue music;
        #endregion

        public AdScreen(List<Ad> adList, Cue menuMusic)
            : base("")
            {
            this.adList = adList;
            music = menuMusic;

            foreach (Ad ad in adList)
                {
                AddMenuEntry(ad.MenuItem, OnWatch);
                }

            AddBackOption();

            StartY = Functions.PercentOfActualHeight(0.5);
            }


        #region LoadContent
        public override void LoadContent()
            {
            // Create a content manager to load content used when this screen is active
            localContentManager = new ContentManager(ScreenManager.Game.Services);
            localContentManager.RootDirectory = "Content";


            Thread t = new Thread(LoadScreens);
            t.Start();

            base.LoadContent();
            }

        void LoadScreens()
            {
            foreach (Ad ad in adList)
                {
                screenTexturesList.Add(localContentManager.Load<Texture2D>(ad.ImageName)); LastLoaded++;
                }
                
            
            }

        #endregion

        #region Event Handlers

        void OnWatch(object sender, PlayerIndexEventArgs e)
            {
            music.Pause();
            ScreenManager.AddScreen(new VideoPlayerScreen(adList[currentAd].VideoName), null);
            }

        #endregion

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
            {            
            if (selectedEntry < screenTexturesList.Count)
                {
                currentAd = selectedEntry;
                }

            if (!coveredByOtherScreen && music.IsPaused)
                {
                music.Resume();
                }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }


        public override void Draw(GameTime gameTime)
            {

            ScreenManager.GraphicsDevice.Clear(Color.Black);

            // Draw the ad it's on!
            SpriteBatch sb = CalypsoEngine.GameStateManagement.ScreenManager.SpriteBatch;
            sb.Begin();
            if (currentAd <= LastLoaded)
                {
                sb.DrawFullScreen(screenTexturesList[currentAd]);
                }
            sb.End();

            base.Draw(gameTime);

            if (TransitionPosition > 0)
                {
                int alpha = (int)M.Min((255 - TransitionAlpha + 25), 255);
                ScreenManager.FadeBackBufferToBlack(alpha);
                }
            }

        public override void UnloadContent()
            {
            localContentManager.Unload();

            base.UnloadContent();
            }
        }
    }
