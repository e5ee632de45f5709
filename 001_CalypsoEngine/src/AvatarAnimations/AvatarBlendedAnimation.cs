using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CalypsoEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace AvatarAnimations
{
    /// <summary>
    /// Custom AvatarAnimation class which allows blending to happen between two other CAAP's
    /// </summary>
    public class AvatarBlendedAnimation
    {
        #region Fields

        /// <summary>
        /// Fixed at 71 entries. CopyTo and the blend loop read this many transforms from each
        /// player.
        /// </summary>
        Matrix[] avatarBones = new Matrix[71];
        ReadOnlyCollection<Matrix> boneTransforms;

        //Current animation info        
        CustomAvatarAnimationPlayer currentCustomAnimation;
        Boolean currentLoop = true;
        Boolean currentUpdate = true;

        //Target animation info
        CustomAvatarAnimationPlayer targetCustomAnimation;
        Boolean targetLoop;
        Boolean targetUpdate = true;

        //Blending info
        TimeSpan blendCurrentTime;
        /// <summary>
        /// Every blend lasts 100 ms.
        /// </summary>
        TimeSpan blendTotalTime = new TimeSpan(0,0,0,0,100);

        #endregion
        //Public get methods
        public ReadOnlyCollection<Matrix> BoneTransforms { get { return boneTransforms; } }
        /// <summary>
        /// While blending, this reports the incoming animation.
        /// </summary>
        public TimeSpan CurrentPosition { 
            get {
                if (targetCustomAnimation != null)
                {
                    return targetCustomAnimation.CurrentPosition;
                }
                else
                {
                    return currentCustomAnimation.CurrentPosition;
                }
            }         
        }
        public TimeSpan Length {
            get {
                if (targetCustomAnimation != null)
                {
                    return targetCustomAnimation.Length;
                }
                else
                {
                    return currentCustomAnimation.Length;
                }
            }
        }
        public Boolean Test { get { return true; } }
        public Boolean IsBlending {
            get
            {
                if (targetCustomAnimation == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
            
        /// <summary>
        /// startingAnimation must not be null; the getters and updates dereference it when no blend
        /// is active.
        /// </summary>
        public AvatarBlendedAnimation(CustomAvatarAnimationPlayer startingAnimation, Boolean update)
        {
            currentCustomAnimation = startingAnimation;
            currentUpdate = update;

            // Wraps avatarBones rather than copying it, so readers see each update in place
            // without a new allocation.
            boneTransforms = new ReadOnlyCollection<Matrix>(avatarBones);
        }

        /// <summary>
        /// Updates the avatar animation.
        /// </summary>
        public void UpdateCustom(TimeSpan elapsedAnimationTime)
        {
            //If the currently playing animation has to be updated
            if (currentUpdate)
            {
                currentCustomAnimation.Update(elapsedAnimationTime, currentLoop);
            }
            
            //If there is no animation blending happening, simply copy the current animation bone transforms
            //Otherwise the blending must happen
            if (targetCustomAnimation == null)
            {
                currentCustomAnimation.BoneTransforms.CopyTo(avatarBones,0);
            }
            else
            {
                if (targetUpdate)
                {
                    targetCustomAnimation.Update(elapsedAnimationTime, targetLoop);
                }

                IList<Matrix> currentBoneTransforms = currentCustomAnimation.BoneTransforms;
                IList<Matrix> targetBoneTransforms = targetCustomAnimation.BoneTransforms;

                blendCurrentTime += elapsedAnimationTime;
                // Progress through the blend. For example, 50 ms into the 100 ms blend gives 0.5.
                Single blendAlpha = (Single)(blendCurrentTime.TotalSeconds / blendTotalTime.TotalSeconds);

                //Remove the underlying animation and keep the target animation as the remaining one
                //This is a clean way to remove the old animation and allow a new blending to start again
                //In other words always end with one animation
                if (blendAlpha >= 1f)
                {
                    // The target becomes current, but this frame still blends with the lists taken
                    // above at alpha 1. The output therefore equals the target pose.
                    currentCustomAnimation = targetCustomAnimation;
                    currentUpdate = targetUpdate;
                    currentLoop = targetLoop;
                    targetCustomAnimation = null;
                    blendAlpha = 1f;
                }

                //Blend between the two animations
                for (int bone = 0; bone < avatarBones.Length; bone++)
                {
                    // Only rotation and translation are blended. Any scale in the source matrices
                    // is not carried into the result.
                    Quaternion currentRotation = Quaternion.CreateFromRotationMatrix(currentBoneTransforms[bone]);
                    Quaternion targetRotation = Quaternion.CreateFromRotationMatrix(targetBoneTransforms[bone]);

                    Quaternion rotation;

                    // rotation interpolation (slerp)
                    Quaternion.Slerp(ref currentRotation, ref targetRotation, blendAlpha, out rotation);


                    // translation interpolation
                    Vector3 currentTranslation = currentBoneTransforms[bone].Translation;
                    Vector3 targetTranslation = targetBoneTransforms[bone].Translation;

                    Vector3 translation;
                    Vector3.Lerp(ref currentTranslation, ref targetTranslation, blendAlpha, out translation);

                    // Rotation is applied before translation.
                    avatarBones[bone] = Matrix.CreateFromQuaternion(rotation) *
                                        Matrix.CreateTranslation(translation);
                }
            }
        }

        //Update wrappers
        public void Update(TimeSpan elapsedAnimationTime)
        {
            UpdateCustom(elapsedAnimationTime);
        }
        
        /// <summary>
        /// Starts blending
        /// </summary>
        public void Play(CustomAvatarAnimationPlayer nextAnimation, Boolean update, Boolean loop)
        {
            // Calling this mid-blend replaces the target and restarts the timer. The current
            // animation stays, and the old target's progress is dropped.
            targetCustomAnimation = nextAnimation;
            // With update false, the target keeps its position and plays as a frozen pose.
            if (update)
            {
                //Always play the next animation from its first frame
                targetCustomAnimation.CurrentPosition = TimeSpan.Zero;
            }
            targetUpdate = update;
            targetLoop = loop;
            blendCurrentTime = TimeSpan.Zero;
        }
    }
}
