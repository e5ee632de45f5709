using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CalypsoHelper
{
    public class Functions
    {
        // Random instance
        private static Random random = new Random();
        const int SignInChangeListSize = 10;
        private static Queue<TimeSpan> signInsList = new Queue<TimeSpan>(SignInChangeListSize);
        private static Queue<TimeSpan> signOutsList = new Queue<TimeSpan>(SignInChangeListSize);

        /// <summary>
        /// Returns a random number from zero to maxValue.
        /// </summary>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        public static int GetRandom(int maxValue)
        {
            return random.Next(maxValue);
        }

        public static void AddSignInTime(TimeSpan signInTime)
        {
            if (signInsList.Count == SignInChangeListSize)
                signInsList.Dequeue();

            signInsList.Enqueue(signInTime);
        }

        public static void AddSignOutTime(TimeSpan signOutTime)
        {
            if (signOutsList.Count == SignInChangeListSize)
                signOutsList.Dequeue();

            signOutsList.Enqueue(signOutTime);
        }

        public static string LastSignIn()
        {
            string returnString = "";

            foreach (TimeSpan timeSpan in signInsList)
                returnString = timeSpan.ToString() + ", " + returnString;

            return returnString;
        }

        public static string LastSignOut()
        {
            string returnString = "";

            foreach (TimeSpan timeSpan in signOutsList)
                returnString = timeSpan.ToString() + ", " + returnString;

            return returnString;
        }

        public static string SignedInGamerList()
        {
            string returnString = "";

            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
                returnString += signedInGamer.ToString() + ", ";

            return returnString;
        }
               
        public static bool MakeMarketplaceOffer(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = SignedInGamerAt(playerIndex);
            if (gamer != null && gamer.Privileges.AllowPurchaseContent)
            {
                Guide.ShowMarketplace(playerIndex);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gamertag matching playerIndex
        /// </summary>
        /// <param name="playerIndex"></param>
        /// <returns></returns>
        public static string GetGamertag(PlayerIndex playerIndex)
        {
            string gamertag = null;
            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                if (Gamer.SignedInGamers[i].PlayerIndex == playerIndex)
                {
                    gamertag = Gamer.SignedInGamers[i].Gamertag;
                    break;
                }
            }
            if (gamertag != null)
            {
                return gamertag;
            }
            else
            {
                return "Player " + playerIndex;
            }
        }

        /// <summary>
        /// Get SignedInGamer at given PlayerIndex
        /// </summary>
        /// <param name="playerIndex"></param>
        /// <returns></returns>
        public static SignedInGamer SignedInGamerAt(PlayerIndex playerIndex)
        {
            foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
            {
                if (signedInGamer.PlayerIndex == playerIndex)
                {
                    return signedInGamer;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks if a SignedInGamer exists at the given PlayerIndex 
        /// </summary>
        /// <param name="playerIndex"></param>
        /// <returns></returns>
        public static bool CheckIfSignedIn(PlayerIndex playerIndex)
        {
            foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
            {
                if (signedInGamer.PlayerIndex == playerIndex)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Helper method which returns the gamer's selected avatar.
        /// If there isn't one, a default avatar is returned.
        /// </summary>
        /// <returns></returns>
        public static AvatarDescription TryToLoadUserAvatar()
        {
            // Find out who the current lead controller is gamertag is
            AvatarDescription returnAvatar;
            if (GameConstants.IsSignedIn)
            {
                returnAvatar = Gamer.SignedInGamers[GameConstants.leadController].Avatar;
                if (!returnAvatar.IsValid)
                {
                    returnAvatar = AvatarDescription.CreateRandom();
                }
            }
            else
            {
                returnAvatar = AvatarDescription.CreateRandom();
            }
            return returnAvatar;
        }

        #region FileSerializer methods
        /// <summary>
        /// Given a Bone parent list, finds all of the bones
        /// that are influenced by the current bone.
        /// </summary>
        /// <param name="avatarBone">Bone to start from</param>
        /// <param name="parentBones">Bone parent list</param>
        /// <returns></returns>
#if !XBOX360
        public static List<int> FindInfluencedBones(AvatarBone avatarBone, System.Collections.ObjectModel.ReadOnlyCollection<int> parentBones)
        {
            // Add starting element to the influenced bone list
            List<int> influencedBoneList = new List<int>();
            influencedBoneList.Add((int)avatarBone);

            // Search all bones after this one to see if they are influenced.
            for (int i = influencedBoneList[0] + 1; i < parentBones.Count; ++i)
            {
                // If it's influenced add it to the list
                if (influencedBoneList.Contains(parentBones[i]))
                {
                    influencedBoneList.Add(i);
                }
            }
            return influencedBoneList;
        }
#endif
        #endregion

        #region Input Checking Methods
        /// <summary>
        /// Returns whether an input device is a GamePad.
        /// </summary>
        /// <returns></returns>
        public static bool IsGamePad(PlayerIndex playerIndex)
        {
            return GamePad.GetCapabilities(playerIndex).GamePadType == GamePadType.GamePad;
        }

        /// <summary>
        /// Returns whether an input device is a Rock Band drum kit.
        /// </summary>
        /// <returns></returns>
        public static bool IsRockBandDrumKit(PlayerIndex playerIndex)
        {
            if (GamePad.GetCapabilities(playerIndex).GamePadType == GamePadType.DrumKit)
            {
                if (GamePad.GetState(playerIndex).IsButtonDown(Buttons.LeftStick))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns whether an input device is a Guitar Hero drum kit
        /// </summary>
        /// <returns></returns>
        public static bool IsGuitarHeroDrumKit(PlayerIndex playerIndex)
        {
            if (GamePad.GetCapabilities(playerIndex).GamePadType == GamePadType.DrumKit)
            {
                if (GamePad.GetState(playerIndex).IsButtonDown(Buttons.LeftStick))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Toggles the debug text display on and off.
        /// </summary>
        public static void ToggleDebugText()
        {
            GameConstants.displayDebugText = !GameConstants.displayDebugText;
            if (GameConstants.displayDebugText)
            {
                Text.DisplayMessage("Debug Text ON");
            }
            else
            {
                Text.DisplayMessage("Debug Text OFF");
            }
        }

        /// <summary>
        /// Calculates the number of items in the enumerator
        /// </summary>
        /// <returns></returns>
        public static int GetEnumLength<Type>()
        {
            return typeof(Type).GetFields(BindingFlags.Public | BindingFlags.Static).Length;
        }

        /// <summary>
        /// Returns a list of the enumerator items in array form
        /// </summary>
        /// <returns></returns>
        public static Type[] GetEnumValues<Type>()
        {
            FieldInfo[] info = typeof(Type).GetFields(BindingFlags.Static | BindingFlags.Public);
            Type[] values = new Type[info.Length];
            int index = 0;
            foreach (FieldInfo fieldInfo in info)
            {
                values[index++] = (Type)fieldInfo.GetValue(null);
            }
            Array.Sort(values);
            return values;
        }

        /// <summary>
        /// Creates an instance of a type with the given arguments
        /// </summary>
        /// <param name="t"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static object CreateInstance(System.Type t, params object[] args)
        {
            System.Type[] types = new System.Type[args.Length];
            for (int i = 0; i < args.Length; ++i)
            {
                types[i] = args[i] == null ? null : args[i].GetType();
            }

            // Null entries cannot be matched by type, so let the default binder choose the constructor.
            if (Array.IndexOf(types, null) >= 0)
                return Activator.CreateInstance(t, args);
            ConstructorInfo cons = t.GetConstructor(types);
            if (cons == null) throw new MissingMethodException();
            return cons.Invoke(args);
        }

        // Positional Helper Functions

        /// <summary>
        /// Returns the X coordinate of the center of the screen
        /// </summary>
        public static int CenterX { get { return GameConstants.Instance().ActualScreenWidth / 2; } }

        /// <summary>
        /// Returns the Y coordinate of the center of the screen
        /// </summary>
        public static int CenterY { get { return GameConstants.Instance().ActualScreenHeight / 2; } }

        /// <summary>
        /// Gets the screen width as a percentage
        /// </summary>
        /// <param name="percent"></param>
        /// <returns></returns>
        public static int PercentOfWidth(float percent)
        {
            return (int)(percent * GameConstants.Instance().ScreenWidth);
        }
        /// <summary>
        /// Gets the screen width as a percentage
        /// </summary>
        /// <param name="percent"></param>
        /// <returns></returns>
        public static int PercentOfWidth(double percent)
        {
            return (int)(percent * GameConstants.Instance().ScreenWidth);
        }

        public static int PercentOfActualWidth(double percent)
        {
            return (int)(percent * GameConstants.Instance().ActualScreenWidth);
        }

        /// <summary>
        /// Gets the screen height as a percentage
        /// </summary>
        /// <param name="percent"></param>
        /// <returns></returns>
        public static int PercentOfHeight(float percent)
        {
            return (int)(percent * GameConstants.Instance().ScreenHeight);
        }

        /// <summary>
        /// Gets the screen height as a percentage
        /// </summary>
        /// <param name="percent"></param>
        /// <returns></returns>
        public static int PercentOfHeight(double percent)
        {
            return (int)(percent * GameConstants.Instance().ScreenHeight);
        }

        public static int PercentOfActualHeight(double percent)
        {
            return (int)(percent * GameConstants.Instance().ActualScreenHeight);
        }

        /// <summary>
        /// Returns the X coordinate of the start of title safe
        /// </summary>
        public static int TitleSafeX { get { return (int)(GameConstants.Instance().ActualScreenWidth * 0.1); } }
        /// <summary>
        /// Returns the Y coordinate of the start of title safe
        /// </summary>
        public static int TitleSafeY { get { return (int)((GameConstants.Instance().ActualScreenHeight) * 0.1); } }
        /// <summary>
        /// Returns the title safe width
        /// </summary>
        public static int TitleSafeWidth { get { return PercentOfActualWidth(0.8); } }
        /// <summary>
        /// Returns the title safe height
        /// </summary>
        public static int TitleSafeHeight { get { return PercentOfActualHeight(0.8); } }
        /// <summary>
        /// Returns a rectangle representing title safe
        /// </summary>
        public static Rectangle TitleSafeRectangle
        {
            get
            {
                return new Rectangle(TitleSafeX, TitleSafeY,
                    TitleSafeWidth, TitleSafeHeight);
            }
        }

        /// <summary>
        /// Returns a cyclic approximation of a sine wave from 0.6f to 1f.
        /// Use to make things glitter a shimmer and whatnot.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <returns></returns>
        public static Color Shimmer(GameTime gameTime)
        {
            float shimmer = 0.6f + 0.4f * (float)Math.Sin(gameTime.TotalRealTime.Milliseconds / 1000.00 * Math.PI);
            return new Color(shimmer, shimmer, shimmer, 1);
        }
    }
}
