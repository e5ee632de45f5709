using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using CalypsoHelper;

namespace JamStudio
{
    /// <summary>
    /// A drummer drawn as the player's avatar, or a random one, behind the drum kit of its sprite
    /// folder. The avatar loads on a thread of its own and is drawn once its renderer is ready.
    /// </summary>
    public class DrummerCharacterAvatar : DrummerCharacter
    {
        /// <summary>
        /// Set when the screen's shape changes, so that the renderer's matrices are worked out
        /// again before the next draw.
        /// </summary>
        public static bool setAvatarRenderer = true;

        GraphicsDevice graphicsDevice;
        AvatarRenderer avatarRenderer;
        AvatarAnimation avatarAnimation;
        AvatarExpression avatarExpression = new AvatarExpression();
        Expression currentExpression = Expression.Neutral;
        bool isRandomized;

        public DrummerCharacterAvatar(string folderName, GraphicsDevice graphicsDevice)
            : base("Avatar", folderName)
        {
            this.graphicsDevice = graphicsDevice;
        }

        /// <summary>
        /// Whether the avatar drawn is a random one rather than the player's own.
        /// </summary>
        public bool IsRandomized
        {
            get { return isRandomized; }
        }

        protected override Expression expression
        {
            get { return currentExpression; }
        }

        /// <summary>
        /// An avatar's hand is free again once its last hit has had time to return to idle.
        /// </summary>
        protected override bool IsLeftHandAvailable
        {
            get { return ScreenTime - lastLeftArmHit >= returnToIdle; }
        }

        protected override bool IsRightHandAvailable
        {
            get { return ScreenTime - lastRightArmHit >= returnToIdle; }
        }

        static TimeSpan ScreenTime
        {
            get
            {
                GameTime gameTime = CalypsoEngine.GameStateManagement.ScreenManager.GameTime;
                return gameTime == null ? TimeSpan.Zero : gameTime.TotalGameTime;
            }
        }

        protected override void SetExpression(Expression expression)
        {
            currentExpression = expression;
            avatarExpression.LeftEyebrow = avatarExpression.RightEyebrow =
                expression == Expression.Yawn ? AvatarEyebrow.Confused : AvatarEyebrow.Neutral;
        }

        /// <summary>
        /// Loads the drum kit, which is a sprite like the other drummers'.
        /// </summary>
        public void LoadSpriteContent(ContentManager content)
        {
            base.LoadContent(content);
        }

        /// <summary>
        /// Loads the player's avatar; called on a thread of its own, as it waits for the profile.
        /// </summary>
        public void LoadAvatarContent(ContentManager content)
        {
            LoadUserAvatar();
        }

        public void LoadUserAvatar()
        {
            SetAvatar(Functions.TryToLoadUserAvatar(), false);
        }

        public void LoadRandomAvatar()
        {
            SetAvatar(AvatarDescription.CreateRandom(), true);
        }

        void SetAvatar(AvatarDescription avatarDescription, bool randomized)
        {
            avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand0);
            avatarRenderer = new AvatarRenderer(avatarDescription, true);
            isRandomized = randomized;
            setAvatarRenderer = true;
        }

        public void AddAvatarDebug()
        {
            Text.AddDebugText("Avatar expression: ", delegate { return currentExpression.ToString(); });
        }

        public void AddPropDebug()
        {
            Text.AddDebugText("Avatar position: ", delegate { return Position.ToString(); });
        }

        public override void Update(GameTime gameTime)
        {
            if (avatarAnimation != null)
                avatarAnimation.Update(gameTime.ElapsedGameTime, true);

            base.Update(gameTime);
        }

        /// <summary>
        /// Places the avatar over the drum kit: the view looks at the kit's position from in front.
        /// </summary>
        void SetRendererMatrices()
        {
            Viewport viewport = graphicsDevice.Viewport;
            float x = (positionX - viewport.Width / 2f) / viewport.Width;
            float y = (viewport.Height / 2f - positionY) / viewport.Height;

            avatarRenderer.World = Matrix.CreateTranslation(x, y, 0);
            avatarRenderer.View = Matrix.CreateLookAt(new Vector3(x, y + 1, 3), new Vector3(x, y + 1, 0), Vector3.Up);
            avatarRenderer.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, viewport.AspectRatio, .01f, 200.0f);
            setAvatarRenderer = false;
        }

        protected override void DrawDrummer(SpriteBatch spriteBatch)
        {
            if (avatarRenderer == null || avatarRenderer.State != AvatarRendererState.Ready)
                return;

            if (setAvatarRenderer)
                SetRendererMatrices();

            avatarRenderer.Draw(avatarAnimation.BoneTransforms, avatarExpression);
        }
    }
}
