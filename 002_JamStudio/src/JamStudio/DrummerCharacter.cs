/*
 * Base class for an animated drummer drawn behind a drum-kit sprite. HitDrumPad sends each drum to
 * a left or right arm hook, or records a kick, and adds 2 to intensity on every hit. Update runs
 * each frame: it turns the time since the last kick into a short scale pulse on the kit, maps
 * intensity to an expression through the abstract SetExpression, then decays intensity and caps it
 * at 145. LoadContent must run before Draw, because it loads the kit texture from the drummer's
 * folder and sets the position. Draw lets a subclass render the drummer through DrawDrummer and
 * then draws the kit over it.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

namespace JamStudio
{
    /// <summary>
    /// Subclasses supply the expression state, hand availability and drummer drawing; this class
    /// owns hit timing, intensity and the kit sprite.
    /// </summary>
    public abstract class DrummerCharacter
    {
        #region Drum Enum
        /// <summary>
        /// The order of members matters because HitDrumPad compares their integer values. InputDrum
        /// also casts the database Animation numbers straight to these values.
        /// </summary>
        public enum Drum : int
        {
            Idle,
            Snare,
            HiHats, //closed hihat
            TomLeft,
            LeftCrashCymbal,
            FloorTom,
            TomRight,
            RightCrashCymbal,
            RideCymbal,
            KickDrum
        }
        #endregion

        #region Expression Enum
        /// <summary>
        /// Update picks one of these from the current intensity band.
        /// </summary>
        protected enum Expression : int
        {
            Neutral,
            Happy,
            Rocking,
            Yawn
        }
        #endregion
        
        #region Abstracts

        protected abstract Expression expression
        {
            get;
        }

        protected abstract bool IsLeftHandAvailable
        {
            get;
        }

        protected abstract bool IsRightHandAvailable
        {
            get;
        }

        protected abstract void SetExpression(Expression expression);

        #endregion


        #region Defaults

        protected Color color = Color.White;
        /// <summary>
        /// Starting at 50 puts a new drummer in the 15 to 60 band, so the first Update chooses
        /// Neutral.
        /// </summary>
        protected float intensity = 50;
        /// <summary>
        /// The kick pulse lasts 250 ms, and its size falls off over that same window.
        /// </summary>
        protected TimeSpan returnToIdle = new TimeSpan(0, 0, 0, 0, 250);

        #endregion
        

        #region Variables
        public float Intensity
        {
            get { return intensity; }
        }

        protected string folderName;
        protected string drummerName;
        public string Name
        {
            get { return drummerName; }
        }

        //The drummer's drumKit
        Texture2D drumKit;

        protected int positionX, positionY;
        public virtual int PositionX
        {
            set
            {
                positionX = value;
            }
        }

        /// <summary>
        /// The kit sits 510 pixels left of the centre given by Functions.CenterX.
        /// </summary>
        public static int DefaultX
        {
            get
            {
                return Functions.CenterX - 510;
            }
        }

        public Vector2 Position
        {
            get
            {
                return new Vector2(positionX, positionY);
            }
        }

        public Color Color
        {
            set
            {
                color = value;
            }
        }

        private TimeSpan lastKickDrumTime;
        /// <summary>
        /// This holds 1 except in the 250 ms after a kick, when Update raises it slightly.
        /// </summary>
        private float kickDrumScale = 1.0f;

        /// <summary>
        /// These hold the game time of each arm's latest hit and are set only by the base arm
        /// hooks.
        /// </summary>
        protected TimeSpan lastLeftArmHit, lastRightArmHit;
        
        private bool LastHitWasLeft
        {
            get { return lastLeftArmHit > lastRightArmHit; }
        }

        private bool LastHitWasRight
        {
            get { return lastRightArmHit > lastLeftArmHit; }
        }

        /// <summary>
        /// On a tie, including the all-zero start, this returns the right arm's time.
        /// </summary>
        private TimeSpan LastHitTime
        {
            get 
            {
                if (lastLeftArmHit > lastRightArmHit)
                    return lastLeftArmHit;
                else
                    return lastRightArmHit;
            }
        }

        #endregion
        
        public DrummerCharacter(string drummerName, string folderName)
        {
            this.drummerName = drummerName;
            this.folderName = folderName;
        }

        public virtual void LoadContent(ContentManager Content)
        {
            string path = "Textures/" + folderName + "/";
            drumKit = Content.Load<Texture2D>(path + "DrumKit");
            
            CalculatePositions();
        }

        /// <summary>
        /// When the kit texture is not loaded, this returns false and leaves the position
        /// unchanged. Otherwise the drummer is placed at DefaultX with y fixed at 70.
        /// </summary>
        public virtual bool CalculatePositions()
        {
            if (drumKit != null)
            {
                positionX = DefaultX;
                positionY = 70;

                return true;
            }

            return false;
        }

        #region Hit Pad Methods

        /// <summary>
        /// An override that skips this base call leaves lastRightArmHit unchanged, so LastHitTime
        /// and the Last-hit flags stop tracking the right arm.
        /// </summary>
        protected virtual void RightArmHit(Drum drumPad, GameTime gameTime)
        {
            lastRightArmHit = gameTime.TotalGameTime;
        }

        protected virtual void LeftArmHit(Drum drumPad, GameTime gameTime)
        {
            lastLeftArmHit = gameTime.TotalGameTime;
        }

        public void HitDrumPad(Drum drum, GameTime gameTime)
        {
            // Idle, Snare, HiHats, TomLeft and LeftCrashCymbal rank below FloorTom, so they try
            // the left arm first and then the right. If neither hand is available, the left hook
            // still runs, so the hit is shown anyway.
            if ((int)drum < (int)Drum.FloorTom)
            {
                if (IsLeftHandAvailable)
                {
                    LeftArmHit(drum, gameTime);
                }
                else if (IsRightHandAvailable)
                {
                    RightArmHit(drum, gameTime);
                }
                else //neither are available to hit pads, so just do the send expected color animation (left cymbal status/color indicates existence of LH)
                {
                    LeftArmHit(drum, gameTime);
                }
            }
            else if ((int)drum < (int)Drum.KickDrum)
            {
                if (IsRightHandAvailable)
                {
                    RightArmHit(drum, gameTime);
                }
                else if (IsLeftHandAvailable)
                {
                    LeftArmHit(drum, gameTime);
                }
                else //neither are available to hit pads, so just do the send expected color animation (left cymbal status/color indicates existence of LH)
                {
                    RightArmHit(drum, gameTime);
                }
            }
            else
            {
                // A kick only stamps its time here; Update turns that time into the kit's scale
                // pulse.
                lastKickDrumTime = gameTime.TotalGameTime;
            }
            
            // Every hit raises intensity by 2, kicks included, and nothing caps it here. Update's
            // Math.Min brings it back to at most 145.
            intensity += 2.0f;
        }
                

        #endregion

        #region Update

        public virtual void Update(GameTime gameTime)
        {
            #region Kick Drum
            TimeSpan timeSinceKickDrum = gameTime.TotalGameTime - lastKickDrumTime;

            // Example: 100 ms after a kick the scale is 1 + 0.05 × (0.25 − 0.1) = 1.0075. It peaks
            // at 1.0125 at the hit and falls linearly to 1 at 250 ms. Because lastKickDrumTime
            // starts at zero, the pulse also shows in the first 250 ms of game time.
            if (timeSinceKickDrum < returnToIdle)
            {
                kickDrumScale = 1.0f +
                    0.05f * (float)(returnToIdle.TotalSeconds - timeSinceKickDrum.TotalSeconds);
            }
            else
            {
                kickDrumScale = 1.0f;
            }
            #endregion

            #region Expression

            // Bands: below 12 gives Neutral, 12 to under 15 Yawn, 15 to under 60 Neutral, 60 to
            // under 135 Happy, and above 140 Rocking. From 135 to 140 inclusive no branch runs, so
            // the previous expression stays. Example of the later decay: at 60 updates a second
            // with no hits, 0.9985^60 leaves about 91% of the intensity after one second.
            if (intensity < 12)
            {
                SetExpression(Expression.Neutral);
            }
            else if (intensity < 15)
            {
                SetExpression(Expression.Yawn);
            }
            else if (intensity < 60)
            {
                SetExpression(Expression.Neutral);
            }
            else if (intensity < 135)
            {
                SetExpression(Expression.Happy);
            }
            else if (intensity > 140)
            {
                SetExpression(Expression.Rocking);
            }

            //Music intensity of drummer decreases everytime you play.
            intensity = Math.Min(intensity * 0.9985f, 145);

            #endregion

        }
        
        #endregion

        #region Draw

        /// <summary>
        /// The sprite grows from its top-left corner, so the position is shifted to keep the growth
        /// centred horizontally and to put 60% of the extra height above. Example: a 400-pixel-wide
        /// sprite at scale 1.0125 moves left by 400 × 0.0125 / 2 = 2.5 pixels.
        /// </summary>
        private void DrawSprite(Texture2D sprite, float scale, SpriteBatch spriteBatch)
        {
            int x = (int)(positionX - (sprite.Width * (scale - 1)) / 2);
            float y = positionY - 0.6f * (sprite.Height * (scale - 1));

            Vector2 position = new Vector2(x, y);

            CalypsoHelper.DrawFunctions.Draw(spriteBatch, sprite, position, null, color,
                0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }

        

        private void DrawSprite(Texture2D sprite, SpriteBatch spriteBatch)
        {
            DrawSpriteOffset(sprite, 0, spriteBatch);            
        }

        /// <summary>
        /// This draws unscaled at the drummer position, moved down by offsetY; subclasses can use
        /// it for layered body parts.
        /// </summary>
        protected void DrawSpriteOffset(Texture2D sprite, float offsetY, SpriteBatch spriteBatch)
        {
            Vector2 position = new Vector2(positionX, positionY + offsetY);

            CalypsoHelper.DrawFunctions.Draw(spriteBatch, sprite, position, null, color,
                0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }

        protected virtual void DrawDrummer(SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// The kit is drawn after the drummer so that it overlaps him. If LoadContent has not run,
        /// drumKit is null and reading its Width in DrawSprite throws.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            DrawDrummer(spriteBatch);
            DrawSprite(drumKit, kickDrumScale, spriteBatch);            
        }

        #endregion
    }
}
