// Stand-in for XNA's Xbox avatar types (Microsoft.Xna.Framework.GamerServices): avatars are
// drawn by the console's renderer, which this machine lacks. Descriptions are always valid,
// the renderer reports Ready and draws nothing, and animations hold no bones.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarDescription
    {
        public bool IsValid { get { return true; } }

        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription();
        }

        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new AvatarDescription(), callback, state);
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return CompletedAsyncResult.ResultOf<AvatarDescription>(result);
        }
    }

    public enum AvatarRendererState { Loading, Ready, Unavailable }

    public class AvatarRenderer
    {
        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect)
        {
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        /// <summary>
        /// Always Ready in this stub, unlike XNA, where the renderer reports Loading until the
        /// avatar has loaded, so the drummer draws at once and Draw does nothing.
        /// </summary>
        public AvatarRendererState State { get { return AvatarRendererState.Ready; } }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }
    }

    public enum AvatarAnimationPreset { Stand0 }

    public class AvatarAnimation
    {
        static readonly ReadOnlyCollection<Matrix> noBones = new ReadOnlyCollection<Matrix>(new Matrix[0]);

        public AvatarAnimation(AvatarAnimationPreset preset)
        {
        }

        /// <summary>
        /// Empty here, while XNA supplies one transform per avatar bone.
        /// </summary>
        public ReadOnlyCollection<Matrix> BoneTransforms { get { return noBones; } }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
        }
    }

    public enum AvatarEye { Neutral }
    public enum AvatarEyebrow { Neutral, Confused }
    public enum AvatarMouth { Neutral }
    public enum AvatarBone { Root }

    public struct AvatarExpression
    {
        public AvatarEye LeftEye { get; set; }
        public AvatarEye RightEye { get; set; }
        public AvatarEyebrow LeftEyebrow { get; set; }
        public AvatarEyebrow RightEyebrow { get; set; }
        public AvatarMouth Mouth { get; set; }
    }
}
