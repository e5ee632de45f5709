/*
 * Draws a drummer as separate 2D sprites (leg, body, two animated arms and an animated head) and
 * keeps them in step with the hit and expression logic of the base DrummerCharacter. The
 * overridden arm-hit methods set the arm frame that matches the drum. Update returns an arm to the
 * idle frame 0 after a pause and advances a sine head bob. DrawDrummer layers the parts, shifting
 * each by a share of that bob. LoadContent must run before drawing, and CalculatePositions places
 * the arm and head anchors from the base position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;
using CalypsoEngineGraphics;
using CalypsoEngine;
using Microsoft.Xna.Framework.Content;

namespace JamStudio
{
    class DrummerCharacter2D : DrummerCharacter
    {
        protected AnimatedTexture drummerHead = new AnimatedTexture(false);
        protected Texture2D drummerBody;
        protected Texture2D drummerLeg;
        /// <summary>
        /// Arm strips are indexed by the Drum value being hit; frame 0 is the idle pose, which is
        /// what IsLeftHandAvailable and IsRightHandAvailable test.
        /// </summary>
        protected AnimatedTextureMultiFile drummerLeftHand = new AnimatedTextureMultiFile(false);
        protected AnimatedTextureMultiFile drummerRightHand = new AnimatedTextureMultiFile(false);

        protected int numHeadFrames = 8;
        /// <summary>
        /// Both arm strips are loaded with this many frames, and each Drum value passed to SetFrame
        /// indexes into them.
        /// </summary>
        private const int numArmFrames = 9;

        private Vector2 headOffset;
        /// <summary>
        /// The constructor replaces this initial value with its own argument.
        /// </summary>
        private Vector2 armOffset = new Vector2(129, 239);
        private Vector2 bodyOffset;

        protected Vector2 armPosition;
        protected Vector2 headPosition;

        /// <summary>
        /// Toggled by repeated hits on the same drum; while set, DrawLeftArm adds 2 to the arm's X
        /// and DrawRightArm subtracts 2.
        /// </summary>
        protected bool offSetLeftArm;
        protected bool offSetRightArm;

        private TimeSpan headBobStart;
        private TimeSpan headBobLastUpdate = new TimeSpan(0);
        private TimeSpan headBobCycle = new TimeSpan(0, 0, 0, 1);
        /// <summary>
        /// headBobY stays within plus or minus this value.
        /// </summary>
        private double headBobMultiplier = Functions.PercentOfHeight(.003f);
        /// <summary>
        /// The bob is recomputed at most once every 100 ms of game time, so between updates the
        /// parts hold still.
        /// </summary>
        private int headBobFrameTime = 100;
        protected double headBobY = 0;

        /// <summary>
        /// Only read when the left arm shows FloorTom or a later drum; false draws the head beneath
        /// the left arm.
        /// </summary>
        public bool HeadInFront = true;

        protected override bool IsRightHandAvailable
        {
            get
            {
                return drummerRightHand.Frame == 0;
            }
        }

        protected override bool IsLeftHandAvailable
        {
            get
            {
                return drummerLeftHand.Frame == 0;
            }
        }

        /// <summary>
        /// Only the X of the arm and head anchors is refreshed here; their Y comes from
        /// CalculatePositions.
        /// </summary>
        public override int PositionX
        {
            set
            {
                base.PositionX = value;
                armPosition.X = positionX + armOffset.X;
                headPosition.X = positionX + headOffset.X;
            }
        }

        /// <summary>
        /// The head frame doubles as the expression: SetExpression writes the frame and this reads
        /// it back, so head frame i is read as Expression value i.
        /// </summary>
        protected override Expression expression
        {
            get
            {
                return (Expression)drummerHead.Frame;
            }
        }

        /// <summary>
        /// Offsets are relative to the base position and are applied in CalculatePositions, the
        /// PositionX setter and DrawBody.
        /// </summary>
        public DrummerCharacter2D(string drummerName, string folderName, int numHeadFrames, Vector2 headOffset, Vector2 armOffset, Vector2 bodyOffset)
            : base(drummerName, folderName)
        {
            this.numHeadFrames = numHeadFrames;
            this.headOffset = headOffset;
            this.armOffset = armOffset;
            this.bodyOffset = bodyOffset;
        }

        public override void LoadContent(ContentManager Content)
        {
            // Every drummer folder is read with the same five asset names, and the part sprites
            // are loaded before base.LoadContent runs.
            string loadDir = "Textures\\" + folderName + "\\";
            drummerBody = Content.Load<Texture2D>(loadDir + "DrummerBody");
            drummerLeg = Content.Load<Texture2D>(loadDir + "DrummerLeg");
            drummerHead.Load(Content, loadDir + "DrummerHead", numHeadFrames);
            drummerLeftHand.Load(Content, loadDir + "DrummerLeftHand", numArmFrames);
            drummerRightHand.Load(Content, loadDir + "DrummerRightHand", numArmFrames);
            
            base.LoadContent(Content);
        }

        public override bool CalculatePositions()
        {
            // Anchors move only when the base reports true; on false they keep their earlier
            // values.
            if(base.CalculatePositions())
            {
                armPosition = new Vector2(positionX + armOffset.X, positionY + armOffset.Y);
                headPosition = new Vector2(positionX + headOffset.X, positionY + headOffset.Y);
                return true;
            }
            else
                return false;
        }

        protected override void RightArmHit(Drum drumPad, GameTime gameTime)
        {
            // Hitting the drum the arm already shows flips the offset instead of changing the
            // frame: snare then snare draws the second hit shifted by 2 pixels, and a third snare
            // hit moves it back. A different drum clears the offset.
            if (drummerRightHand.Frame == (int)drumPad)
                offSetRightArm = !offSetRightArm;
            else
            {
                offSetRightArm = false;
                drummerRightHand.SetFrame((int)drumPad);
            }

            base.RightArmHit(drumPad, gameTime);
        }

        protected override void LeftArmHit(Drum drumPad, GameTime gameTime)
        {
            if (drummerLeftHand.Frame == (int)drumPad)
                offSetLeftArm = !offSetLeftArm;
            else
            {
                offSetLeftArm = false;
                drummerLeftHand.SetFrame((int)drumPad);
            }

            base.LeftArmHit(drumPad, gameTime);
        }

        protected override void SetExpression(Expression expression)
        {
            drummerHead.SetFrame((int)expression);
        }

        public override void Update(GameTime gameTime)
        {
            if (gameTime.TotalGameTime.TotalMilliseconds - headBobLastUpdate.TotalMilliseconds >= headBobFrameTime)
            {
                TimeSpan timeSinceBobStart = gameTime.TotalGameTime - headBobStart;
                // With the 1-second cycle the sine argument is t/500·π, so one full up-and-down
                // takes 1000 ms; at t = 250 ms headBobY equals the full multiplier, and at 750 ms
                // it equals its negative.
                headBobY = Math.Sin((timeSinceBobStart.TotalMilliseconds / (.5 * headBobCycle.TotalMilliseconds)) * Math.PI) * headBobMultiplier;
                headBobLastUpdate = gameTime.TotalGameTime;
            }

            TimeSpan timeSinceLastLeftHit = gameTime.TotalGameTime - lastLeftArmHit;
            // An arm left on a drum frame goes back to frame 0 once returnToIdle has passed since
            // its last hit. This makes the hand available again and clears its offset.
            if (!IsLeftHandAvailable && timeSinceLastLeftHit >= returnToIdle)
            {
                drummerLeftHand.Frame = 0;
                offSetLeftArm = false;
            }

            TimeSpan timeSinceLastRightHit = gameTime.TotalGameTime - lastRightArmHit;
            if (!IsRightHandAvailable && timeSinceLastRightHit >= returnToIdle)
            {
                drummerRightHand.Frame = 0;
                offSetRightArm = false;
            }
            
            base.Update(gameTime);
        }

        private void DrawHead(SpriteBatch spriteBatch)
        {
            // The head takes the full bob.
            float headYPos = headPosition.Y + (float)headBobY;
            drummerHead.DrawFrame(spriteBatch, new Vector2(headPosition.X, headYPos), color);
        }

        private void DrawLeftArm(SpriteBatch spriteBatch)
        {
            // Arms follow 75% of the bob, the same share the body ends up with in DrawBody.
            Vector2 armPos = new Vector2(armPosition.X, armPosition.Y + (.75f * (float)headBobY));
            if (offSetLeftArm)
                armPos.X += 2;
            drummerLeftHand.DrawFrameRounded(spriteBatch, armPos, color);
        }

        private void DrawRightArm(SpriteBatch spriteBatch)
        {
            Vector2 armPos = new Vector2(armPosition.X, armPosition.Y + (.75f * (float)headBobY));
            if (offSetRightArm)
                armPos.X -= 2;

            drummerRightHand.DrawFrameRounded(spriteBatch, armPos, color);
        }

        private void DrawBody(SpriteBatch spriteBatch)
        {
            // The leg moves with 30% of the bob and the body with 30% + 45% = 75%. For example,
            // headBobY = 2 puts the leg 0.6, the body and arms 1.5 and the head 2 pixels down. The
            // leg is drawn without the color argument the other parts get.
            Vector2 pos = new Vector2(positionX + bodyOffset.X, positionY + bodyOffset.Y + (float)headBobY * .3f);
            DrawFunctions.Draw(spriteBatch, drummerLeg, pos);

            pos.Y += (float)headBobY * .45f;
            DrawFunctions.Draw(spriteBatch, drummerBody, pos, color);
            
        }

        protected override void DrawDrummer(SpriteBatch spriteBatch)
        {
            DrawBody(spriteBatch);
            // Only the left arm's frame picks the layering. For drums before FloorTom, the head is
            // drawn over both arms. From FloorTom on, the right arm goes first, and HeadInFront
            // decides whether the head covers the left arm.
            if (drummerLeftHand.Frame < (int)Drum.FloorTom)
            {
                DrawLeftArm(spriteBatch);
                DrawRightArm(spriteBatch);
                DrawHead(spriteBatch);
            }
            else 
            {
                if (HeadInFront)
                {
                    DrawRightArm(spriteBatch);
                    DrawLeftArm(spriteBatch);
                    DrawHead(spriteBatch);
                }
                else
                {
                    DrawRightArm(spriteBatch);
                    DrawHead(spriteBatch);
                    DrawLeftArm(spriteBatch);
                }
            }
        }
    }
}
