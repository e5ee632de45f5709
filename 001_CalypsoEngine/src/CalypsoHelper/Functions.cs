using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace CalypsoHelper
{
    /// <summary>
    /// A collection of useful & miscellaneous functions
    /// </summary>
    public class Functions
    {
        private static Random random = new Random();
        public static int GetRandom(int maxValue)
        {
            return random.Next(maxValue);
        }

        /// <summary>
        /// Keeps track of the last ten sign-in changes, for debugging purposes
        /// </summary>
        private const int SignInChangeListSize = 10;
        /// <summary>
        /// Holds at most SignInChangeListSize entries; the oldest is dropped first, so only recent
        /// changes are kept.
        /// </summary>
        private static Queue<TimeSpan> signInsList = new Queue<TimeSpan>(SignInChangeListSize);

        public static void AddSignInTime(TimeSpan signInTime)
        {
            if (signInsList.Count == SignInChangeListSize)
                signInsList.Dequeue();

            signInsList.Enqueue(signInTime);
        }

        private static Queue<TimeSpan> signOutsList = new Queue<TimeSpan>(SignInChangeListSize);

        public static void AddSignOutTime(TimeSpan signOutTime)
        {
            if (signOutsList.Count == SignInChangeListSize)
                signOutsList.Dequeue();

            signOutsList.Enqueue(signOutTime);
        }

        /// <summary>
        /// Each entry is put in front, so the result runs newest first and every entry ends with ",
        /// ".
        /// </summary>
        public static String LastSignIn()
        {
            String signInTimes = "";

            foreach (TimeSpan lastSignInTime in signInsList)
            {
                signInTimes = lastSignInTime.ToString() + ", " + signInTimes;
            }

            return signInTimes;
        }

        public static String LastSignOut()
        {
            String signOutTimes = "";

            foreach (TimeSpan lastSignOutTime in signOutsList)
            {
                signOutTimes = lastSignOutTime.ToString() + ", " + signOutTimes;
            }

            return signOutTimes;
        }

        public static String SignedInGamerList()
        {
            String gamerList = "";

            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                gamerList = gamerList + gamer.ToString() + ", ";
            }

            return gamerList;
        }

        public static bool MakeMarketplaceOffer(PlayerIndex playerIndex)
        {
            SignedInGamer signedinGamer = SignedInGamerAt(playerIndex);
            if (signedinGamer != null && signedinGamer.Privileges.AllowPurchaseContent)
            {
                Guide.ShowMarketplace(playerIndex);
                return true;
            }
            else
            {
                return false;
            }
        }

        public static String GetGamertag(PlayerIndex playerIndex)
        {
            String gamertag = null;

            for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++)
            {
                if (SignedInGamer.SignedInGamers[i].PlayerIndex == playerIndex)
                {
                    gamertag = SignedInGamer.SignedInGamers[i].Gamertag;
                    break;
                }
            }

            // Falls back to a "Player" label when no signed-in gamer has that index, so the result
            // is never null.
            if (gamertag != null)
                return gamertag;
            else
                return "Player " + playerIndex.ToString();
        }

        public static SignedInGamer SignedInGamerAt(PlayerIndex playerIndex)
        {

            foreach (SignedInGamer currentGamer in Gamer.SignedInGamers)
            {
                if (currentGamer.PlayerIndex == playerIndex)
                    return currentGamer;
            }

            return null;
        }

        public static bool CheckIfSignedIn(PlayerIndex playerIndex)
        {
            foreach (SignedInGamer currentGamer in Gamer.SignedInGamers)
            {
                if (currentGamer.PlayerIndex == playerIndex)
                    return true;
            }

            return false;
        }

        // Loads the lead controller's avatar, or a random one if none can be had.
        public static AvatarDescription TryToLoadUserAvatar()
        {
            AvatarDescription avatarDescription;
            if (GameConstants.IsSignedIn)
            {
                // Blocks the calling thread until the profile avatar has been fetched.
                IAsyncResult loadAvatarInfo = AvatarDescription.BeginGetFromGamer(
                    Gamer.SignedInGamers[GameConstants.leadController],
                    null, null);

                // It's done!
                loadAvatarInfo.AsyncWaitHandle.WaitOne();
                avatarDescription =
                    AvatarDescription.EndGetFromGamer(loadAvatarInfo);

                loadAvatarInfo.AsyncWaitHandle.Close();

                // Profiles without a usable avatar get a random one, so callers always get a
                // description they can use.
                if (!avatarDescription.IsValid)
                {
                    // random avatar description
                    avatarDescription = AvatarDescription.CreateRandom();
                }
            }
            else
            {
                avatarDescription = AvatarDescription.CreateRandom();
            }
            return avatarDescription;
        }

        /// <summary>
        /// Returns the given bone plus all its descendants, with the given bone first.
        /// </summary>
        public static List<int> FindInfluencedBones(AvatarBone avatarBone, ReadOnlyCollection<int> parentBones)
        {
            // this will end up holding all the bones that need to be moved
            List<int> influencedBones = new List<int>();

            influencedBones.Add((int)avatarBone);

            // we can take advantage of the fact that bones are stored in a specific
            // order, where the index of the parent bones always comes before the
            // index of the child bone (the parent bones are closer to the root)
            for (int i = influencedBones[0] + 1; i < parentBones.Count; i++)
            {
                // if the parent bone to this bone is in our list, it is an influenced bone
                if (influencedBones.Contains(parentBones[i]))
                {
                    influencedBones.Add(i);

                }
            }

            return influencedBones;
        }

        /// <summary>
        /// Convenience method.
        /// </summary>
        public static bool IsGamePad(PlayerIndex playerIndex)
        {
            return GamePad.GetCapabilities(playerIndex).GamePadType == (GamePadType.GamePad);
        }

        /// <summary>
        /// Convenience method.
        /// </summary>
        public static bool IsRockBandDrumKit(PlayerIndex playerIndex)
        {
            // A drum kit with the left stick held down counts as the Guitar Hero kind; otherwise
            // it counts as the Rock Band kind.
            if (GamePad.GetCapabilities(playerIndex).GamePadType == (GamePadType.DrumKit))
                if (GamePad.GetState(playerIndex).IsButtonDown(Buttons.LeftStick))
                    return false;
                else return true;
            return false;
        }

        /// <summary>
        /// Convenience method
        /// </summary>
        public static bool IsGuitarHeroDrumKit(PlayerIndex playerIndex)
        {
            if (GamePad.GetCapabilities(playerIndex).GamePadType == (GamePadType.DrumKit))
                if (GamePad.GetState(playerIndex).IsButtonDown(Buttons.LeftStick))
                    return true;
            return false;
        }

        public static void ToggleDebugText()
        {
            GameConstants.displayDebugText = !GameConstants.displayDebugText;

            if (GameConstants.displayDebugText)
                Text.DisplayMessage("Debug Text ON");
            else
                Text.DisplayMessage("Debug Text OFF");
        }

        public static int GetEnumLength<Type>()
        {
            return typeof(Type).GetFields(
              System.Reflection.BindingFlags.Static
              | System.Reflection.BindingFlags.Public
              ).Length;
        }

        /// <summary>
        /// The constants in order of their values.
        /// </summary>
        public static Type[] GetEnumValues<Type>()
        {
            System.Reflection.FieldInfo[] entries =
                typeof(Type).GetFields(
              System.Reflection.BindingFlags.Static
              | System.Reflection.BindingFlags.Public
              );
            Type[] valArr = new Type[entries.Length];
            int index = 0;
            foreach (System.Reflection.FieldInfo f in entries)
            {
                valArr[index++] = (Type)f.GetValue(null);
            }
            Array.Sort(valArr);
            return valArr;
        }

        public static object CreateInstance(Type t, params object[] args)
        {
            Type[] argTypes = new Type[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // A null argument gives a null entry in the types array.
                argTypes[i] = args[i] == null ? null : args[i].GetType();
            }
            // Null entries cannot be matched by type, so let the default binder choose the constructor.
            if (Array.IndexOf(argTypes, null) >= 0)
                return Activator.CreateInstance(t, args);
            System.Reflection.ConstructorInfo constructor = t.GetConstructor(argTypes);
            if (constructor == null)
            {
                // Thrown when no public constructor takes exactly these argument types.
                throw new MissingMethodException();
            }
            return constructor.Invoke(args);
        }

        /// <summary>
        /// Returns default(T), which is null for reference types, when nothing matches, so a stored
        /// default value looks the same as no match.
        /// </summary>
        public static T Find<T>(List<T> list, Predicate<T> match)
        {
            foreach (T item in list)
                if (match(item))
                    return item;
            return default(T);
        }

        /// <summary>
        /// Provide easy access to the x-axis of the rendering target.
        /// </summary>
        public static int CenterX
        {
            get { return GameConstants.Instance().ActualScreenWidth / 2; }
        }

        /// <summary>
        /// Provide easy access to the y-asis of the rendering target.
        /// </summary>
        public static int CenterY
        {
            get { return GameConstants.Instance().ActualScreenHeight / 2; }
        }

        /// <summary>
        /// Provide easy access to the 2d center of the rendering target.
        /// </summary>
        public Vector2 ScreenCenter
        {
            get { return new Vector2(CenterX, CenterY); }
        }

        /// <summary>
        /// Return the amount specified of the screen width.
        /// </summary>
        public static int PercentOfWidth(float percent)
        {
            return (int)(percent * CalypsoHelper.GameConstants.Instance().ScreenWidth);
        }

        public static int PercentOfWidth(double percent)
        {
            return (int)(percent * CalypsoHelper.GameConstants.Instance().ScreenWidth);
        }

        /// <summary>
        /// Return the amount specified of the actual width of the screen.
        /// </summary>
        public static int PercentOfActualWidth(double percent)
        {
            return (int)(percent * CalypsoHelper.GameConstants.Instance().ActualScreenWidth);
        }

        public static int PercentOfHeight(float percent)
        {
            return (int)(percent * CalypsoHelper.GameConstants.Instance().ScreenHeight);
        }

        public static int PercentOfHeight(double percent)
        {
            return (int)(percent * CalypsoHelper.GameConstants.Instance().ScreenHeight);
        }

        public static int PercentOfActualHeight(double percent)
        {
            return (int)(percent * CalypsoHelper.GameConstants.Instance().ActualScreenHeight);
        }

        /// <summary>
        /// Provide easy access to the x-offset to begin the title safe area.
        /// </summary>
        public static int TitleSafeX
        {
            get { return (int)(CalypsoHelper.GameConstants.Instance().ActualScreenWidth * 0.1); }
        }

        /// <summary>
        /// Provide easy access to the y-offset to begin the title safe area.
        /// </summary>
        public static int TitleSafeY
        {
            get { return (int)(CalypsoHelper.GameConstants.Instance().ActualScreenHeight * 0.1); }
        }

        /// <summary>
        /// Provide easy access to the entire title safe width.
        /// </summary>
        public static int TitleSafeWidth
        {
            get { return PercentOfActualWidth(0.8); }
        }

        /// <summary>
        /// Provide easy access to the entire title safe height.
        /// </summary>
        public static int TitleSafeHeight
        {
            get { return PercentOfActualHeight(0.8); }
        }

        public static Rectangle TitleSafeRectangle
        {
            get { return new Rectangle(TitleSafeX, TitleSafeY, TitleSafeWidth, TitleSafeHeight); }
        }

        public static Color Shimmer(GameTime gameTime)
        {
            // Calculate a color based on the current time
            float colorValue = 0.6f + 0.4f * (float)(Math.Sin(
                gameTime.TotalGameTime.Milliseconds / 1000d * Math.PI));

            // Return the color
            return new Color(colorValue, colorValue, colorValue, 1.0f);
        }

        /// <summary>
        /// Munge the color, turning it into another color with the desired alpha.
        /// </summary>
        public static Color Color(Color color, float alpha)
        {
            // alpha is expected in 0 to 1; values outside that range do not fit in a byte when
            // cast.
            byte newAlpha = (byte)(alpha * 255);
            Color result = new Color((int)color.R, (int)color.G, (int)color.B, (int)newAlpha);
            return result;
        }
        public static Color Color(Color color, byte alpha)
        {
            Color result = new Color((int)color.R, (int)color.G, (int)color.B, (int)alpha);
            return result;
        }
        /// <summary>
        /// Opens the default save game container and waits for it.
        /// </summary>
        public static StorageContainer OpenContainer(StorageDevice storageDevice)
        {
            return OpenContainer(storageDevice, GameConstants.Instance().SaveGameContainerName);
        }

        /// <summary>
        /// Opens the named container and waits for it.
        /// </summary>
        public static StorageContainer OpenContainer(StorageDevice storageDevice, string fileName)
        {
            // Open a storage container.
            IAsyncResult openContainerResult = storageDevice.BeginOpenContainer(fileName,
                null, null);
            // Wait for the WaitHandle to become signaled.
            openContainerResult.AsyncWaitHandle.WaitOne();

            // Get the resulting container and dispose the WaitHandle.
            StorageContainer container = storageDevice.EndOpenContainer(openContainerResult);
            openContainerResult.AsyncWaitHandle.Close();
            return container;
        }

        /// <summary>
        /// Returns an empty string if the list has just one element, otherwise an s.
        /// </summary>
        public static String Pluralizer<T>(List<T> list)
        {
            if (list.Count == 1)
                return string.Empty;
            return "s";
        }
    }

}
