/*
 * Lists the available microphones as a scrolling row of entries, one per device from
 * Microphone.All plus placeholders, and lets players turn each one on or off before continuing.
 * The constructor builds the row, Update swaps newly plugged-in devices into matching
 * placeholders, the input handlers switch the selected entry through MicrophoneManager, and the
 * draw methods shade each entry by its state. The Kinect entry borrows the first headset's device,
 * so both entries share one microphone and the global kinectMode flag decides which of the two
 * counts as active. Continuing discards inactive microphones and closes the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
using JamStudio.Recording;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace JamStudio.Screen
{
    internal class MicrophoneSelectScreen : ScrollingSelectScreen
    {
        /// <summary>
        /// Copied from ControllerSelectScreen.DrawFakeDrums in the constructor; when set, the
        /// detected entries are relabelled instead of being padded with placeholders.
        /// </summary>
        public static bool DrawFakeIcons;

        private SpriteFont font = SaveLoad.Fonts.ButtonNamesFont;
        /// <summary>
        /// Brightness factors passed to Functions.Color; the selected entry is drawn plain white or
        /// with NotActiveButHighlighted, the others with ActiveAndNotHighlighted or
        /// NotActiveAndNotHighlighted.
        /// </summary>
        private const float ActiveAndHighlighted = 1;
        private const float ActiveAndNotHighlighted = .88f;
        private const float NotActiveButHighlighted = .75f;
        private const float NotActiveAndNotHighlighted = .3f;
        private MicrophoneMenuItem kinectMenuItem;
        private Vector2 selectedCharacterPosition;
        /// <summary>
        /// Count of real devices already placed in the row; Update compares it with
        /// Microphone.All.Count to notice new devices.
        /// </summary>
        private int numKnownMicrophones;
        /// <summary>
        /// Headsets seen so far; the first one found becomes the Kinect entry's device, and more
        /// than one triggers the unplug warning in OnSelect.
        /// </summary>
        private int headSetCount = 0;

        //textures
        private Texture2D microphoneTexture;
        private Texture2D headsetTexture;
        private Texture2D kinectTexture;
        private Texture2D activeStatusTexture;
        private Texture2D notConnectedTexture;
        private Texture2D recommendedTexture;
        private Texture2D activateButtonTexture;
        private Texture2D deactivateButtonTexture;
        private Texture2D continueButtonTexture;

        /// <summary>
        /// How close the selected entry is to its resting place, from 1 when centred down toward 0
        /// a full spacing away; written by DrawSelectedCharacter and read by
        /// DrawNonSelectedCharacters.
        /// </summary>
        private float percentTransition;


        // size
        private int activeY { get { return Functions.PercentOfActualHeight(0.12); } }
        /// <summary>
        /// Vertical offsets below an entry's centre, as shares of the screen height; the draw
        /// methods multiply them by the entry's scale.
        /// </summary>
        private int nameY { get { return Functions.PercentOfActualHeight(0.175); } }
        private int sampleRateY { get { return Functions.PercentOfActualHeight(0.21); } }
        private int recommendedY { get { return Functions.PercentOfActualHeight(0.27); } }

        public MicrophoneSelectScreen()
            : base("Choose your microphones")
        {
            DrawFakeIcons = ControllerSelectScreen.DrawFakeDrums;
            startIsSelect = false;
            // Starts on the second entry, which outside DrawFakeIcons is the Kinect entry whenever
            // at most one non-headset device is found, e.g. [Microphone, Kinect, Headset] with no
            // devices attached.
            selectedCharacter = 1;
            int nonHeadsetCount = 0;
            headSetCount = 0;
            Microphone firstHeadset = null;
            // Each detected device gets an entry in the order Microphone.All yields them, while
            // the headset and non-headset counts decide where the placeholders go.
            foreach (Microphone microphone in Microphone.All)
            {
                menuItemList.Add(new MicrophoneMenuItem(microphone));

                if (microphone.IsHeadset)
                {
                    if (headSetCount == 0)
                        firstHeadset = microphone;

                    headSetCount++;
                }
                else
                    nonHeadsetCount++;
            }

            GameConstants.Instance().microphoneAccessed = true;
            // Taken before any placeholder is added, so it counts only real devices.
            numKnownMicrophones = menuItemList.Count;

            // Placeholders and the Kinect entry are added only here; with DrawFakeIcons the first
            // three entries are relabelled instead and kinectMenuItem is left unset.
            if (!DrawFakeIcons)
            {
                // Without a wired device a 48000 Hz placeholder named Microphone takes index 0,
                // and the count is bumped so the Kinect entry lands after it.
                if (nonHeadsetCount == 0)
                {
                    menuItemList.Insert(0, new MicrophoneMenuItem("Microphone", 48000, false));
                    nonHeadsetCount++;
                }

                // The Kinect entry is a 16000 Hz non-headset item that borrows the first headset's
                // device and is inserted at index nonHeadsetCount; with one headset H and nothing
                // else the row becomes [Microphone, Kinect, H].
                kinectMenuItem = new MicrophoneMenuItem("Kinect", 16000, false);
                if (headSetCount > 0)
                    kinectMenuItem.Microphone = firstHeadset;
                menuItemList.Insert(nonHeadsetCount, kinectMenuItem);
                
                // A headset placeholder closes the row when none is attached, giving [Microphone,
                // Kinect, Headset] with no devices.
                if (headSetCount == 0)
                    menuItemList.Add(new MicrophoneMenuItem("Headset", 16000, true));
            }
            else
            {
                ((MicrophoneMenuItem)menuItemList[0]).Name = "Wired Microphone";
                ((MicrophoneMenuItem)menuItemList[0]).SampleRate = 48000;
                ((MicrophoneMenuItem)menuItemList[0]).IsHeadset = false;
                
                ((MicrophoneMenuItem)menuItemList[1]).Name = "Kinect";
                ((MicrophoneMenuItem)menuItemList[1]).SampleRate = 16000;

                ((MicrophoneMenuItem)menuItemList[2]).Name = "Xbox 360 Controller Headset";
                ((MicrophoneMenuItem)menuItemList[2]).SampleRate = 16000;
            }

            PopUpManager.DisplayFirstTimeOnly(PopUpManager.ScreenId.MicrophoneSelect);
        }
        public override void LoadContent()
        {
            base.LoadContent();

            ContentManager content = ScreenManager.Game.Content;
            microphoneTexture = content.Load<Texture2D>("Textures/MicrophoneSelect/mic");
            headsetTexture = content.Load<Texture2D>("Textures/MicrophoneSelect/headset");
            kinectTexture = content.Load<Texture2D>("Textures/MicrophoneSelect/kinect");
            activeStatusTexture = content.Load<Texture2D>("Textures/MicrophoneSelect/active");
            notConnectedTexture = content.Load<Texture2D>("Textures/MicrophoneSelect/notConnected");
            recommendedTexture = content.Load<Texture2D>("Textures/MicrophoneSelect/recommended");
            activateButtonTexture = content.Load<Texture2D>("Textures/Buttons/AButton");
            deactivateButtonTexture = content.Load<Texture2D>("Textures/facebutton_b");
            continueButtonTexture = content.Load<Texture2D>("Textures/button_start");

            // Spacing between neighbouring entries is the headset texture width plus 10%, e.g. 200
            // pixels wide gives 220; DrawSelectedCharacter also divides by it.
            drummerSpacing = (int)(headsetTexture.Width * 1.1);
        }
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // Deactivate
            if (input.IsNewButtonPress(Buttons.B))
            {
                // B deactivates whichever entry is selected; because the Kinect entry shares the
                // first headset's device, deactivating either one stops that shared device.
                MicrophoneMenuItem menuItem = (MicrophoneMenuItem)menuItemList[selectedCharacter];
                menuItem.Deactivate();

                // Leaving Kinect mode clears the global flag and asks RecordingEditor to restore
                // its volume, the reverse of what OnSelect sets.
                if (menuItem.Name == "Kinect")
                {
                    GameConstants.Instance().kinectMode = false;
                    RecordingEditor.restoreVolume = true;
                }
            }

            if (input.IsNewButtonPress(Buttons.X))
                ScreenManager.AddScreen(new SlideshowScreen(new string[] { "Textures/HelpScreens/kinectHelp" }), ControllingPlayer);

            // Continue
            if (input.IsPauseGame(ControllingPlayer))
            {
                // With at least one active microphone the inactive ones are dropped and the screen
                // closes at once; with none, the same two steps run only after the player confirms
                // the message box.
                if (MicrophoneManager.HasActiveMicrophones)
                {
                    MicrophoneManager.DeleteInactiveMicrophones();
                    ExitScreen();
                }
                else
                    ScreenManager.AddMessageBox("No microphones are selected.  You will not be\nable to record unless you activate a microphone.\n\nAre you sure you want to continue?", 
                        delegate
                        {
                            MicrophoneManager.DeleteInactiveMicrophones();
                            this.ExitScreen();
                        }, ControllingPlayer);
            }
        }

        /// <summary>
        /// Activate returns false for placeholders and for entries already active, so only a
        /// successful switch-on of a real device reaches the mode changes below.
        /// </summary>
        protected override void OnSelect()
        {
            MicrophoneMenuItem menuItem = (MicrophoneMenuItem)menuItemList[selectedCharacter];
            // A failed activation of an entry that is still inactive, such as a placeholder,
            // instead asks the player to connect the named device; an entry that was already
            // active gets no message.
            if (menuItem.Activate())
            {
                if (menuItem.Name == "Kinect")
                {
                    GameConstants.Instance().kinectMode = true;
                    RecordingEditor.lowerVolume = true;
                    // Kinect mode borrows only the first headset's device, so when more than one
                    // headset was found the player is asked to unplug them instead of being told
                    // about the lowered volume.
                    if (headSetCount > 1)
                        ScreenManager.AddNotificationBox("Please ensure all headsets are unplugged to use Kinect.");
                    else
                        ScreenManager.AddNotificationBox("When using Kinect, the game's volume is automatically" +
                            "\nlowered during recording in order to avoid feedback." +
                            "\nIt returns to full volume for playback.");
                }
                else if(menuItem.IsHeadset)
                {
                    // Switching a headset on leaves Kinect mode and restores the volume, matching
                    // the B handler.
                    GameConstants.Instance().kinectMode = false;
                    RecordingEditor.restoreVolume = true;
                }
            }
            else if (!menuItem.IsActive)
                ScreenManager.AddNotificationBox("Please connect a " + menuItem.Name + ".");
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Scans only when more devices are present than have been placed; the count never
            // falls here, so unplugged devices keep their entries.
            if(numKnownMicrophones < Microphone.All.Count)
            {
                foreach(Microphone microphone in Microphone.All)
                {
                    bool alreadyExists = false;
                    foreach(MicrophoneMenuItem menuItem in menuItemList)
                    {
                        // Is compares device references, so any entry holding the device counts,
                        // including the Kinect entry for the headset it borrowed.
                        if(menuItem.Is(microphone))
                        {
                            alreadyExists = true;
                            break;
                        }
                    }

                    if(!alreadyExists)
                    {
                        // The new device goes to the first entry of the same kind: a placeholder
                        // there is replaced in place, e.g. plugging in headset H turns
                        // [Microphone, Kinect, Headset] into [Microphone, Kinect, H]; otherwise
                        // the device is appended at the end.
                        MicrophoneMenuItem placeholder = (MicrophoneMenuItem)menuItemList.First(m => ((MicrophoneMenuItem)m).IsHeadset == microphone.IsHeadset);
                        if(placeholder.IsPlaceholder)
                        {
                            menuItemList.Insert(menuItemList.IndexOf(placeholder), new MicrophoneMenuItem(microphone));
                            menuItemList.Remove(placeholder);
                        }
                        else
                            menuItemList.Add(new MicrophoneMenuItem(microphone));

                        if (microphone.IsHeadset)
                        {
                            // The first headset found also becomes the Kinect entry's device, as
                            // in the constructor.
                            if (headSetCount == 0)
                                kinectMenuItem.Microphone = microphone;

                            headSetCount++;
                        }

                        numKnownMicrophones++;
                    }
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #region Rendering

        /// <summary>
        /// Draws two button hints centred on x near the bottom of the screen, the first reading
        /// Activate or Deactivate by the entry's state and the second Continue; their widths plus a
        /// 1% gap give the total, half of which is taken off x.
        /// </summary>
        private void DrawCallouts(SpriteBatch spriteBatch, bool isActive, int x)
        {
            List<ButtonCallout> callouts = new List<ButtonCallout>();
            if (!isActive)
                callouts.Add(new ButtonCallout(activateButtonTexture, "Activate"));
            else
                callouts.Add(new ButtonCallout(deactivateButtonTexture, "Deactivate"));
            callouts.Add(new ButtonCallout(continueButtonTexture, "Continue"));

            int spaceTaken = callouts[0].CalculateSpaceTaken(font) + callouts[1].CalculateSpaceTaken(font);
            spaceTaken += Functions.PercentOfWidth(0.01);

            int startX = x - spaceTaken / 2;
            int startY = Functions.PercentOfActualHeight(0.88);

            callouts[0].Draw(spriteBatch, font, startX, startY);
            callouts[1].Draw(spriteBatch, font, startX + callouts[0].CalculateSpaceTaken(font) + Functions.PercentOfWidth(0.01), startY);
        }
        private void DrawStatus(SpriteBatch spriteBatch, MicrophoneMenuItem menuItem, Vector2 characterPosition, float scale)
        {
            // The status sits activeY below the entry, scaled with it.
            Vector2 statusPosition = new Vector2(characterPosition.X, characterPosition.Y + activeY * scale);

            try
            {
                // Reading State on a real device can throw NoMicrophoneConnectedException, which
                // the catch below shows as not connected.
                if (menuItem.State == MicrophoneState.Started)
                {
                    // A started device shows the active badge unless it is a headset entry while
                    // kinectMode is on, or the Kinect entry while it is off, since the two share
                    // one device and only the entry matching the mode counts as active.
                    if ((!menuItem.IsHeadset || menuItem.Name == "Kinect" || !GameConstants.Instance().kinectMode)
                        && (menuItem.Name != "Kinect" || GameConstants.Instance().kinectMode))
                        DrawFunctions.DrawCentered(spriteBatch, activeStatusTexture, statusPosition, Color.White, scale);
                }
                else if (menuItem.IsPlaceholder)
                    DrawFunctions.DrawStringCentered(spriteBatch, ScreenManager.Font, "Not Connected", statusPosition, scale);
            }
            catch (NoMicrophoneConnectedException)
            {
                DrawFunctions.DrawStringCentered(spriteBatch, ScreenManager.Font, "Not Connected", statusPosition, scale);
            }
        }
        private void DrawSampleRate(SpriteBatch spriteBatch, int sampleRate, Vector2 position, float scale)
        {
            // Integer division drops the fraction, so 48000 prints as 48 kHz and 44100 would print
            // as 44 kHz.
            string sampleRateString = (sampleRate / 1000).ToString() + " kHz";
            DrawFunctions.DrawStringCentered(spriteBatch, ScreenManager.Font, sampleRateString, new Vector2(position.X, position.Y + sampleRateY * scale), 1.5f*scale);

            // Only rates of 48000 and above get the recommended badge; the 16000 Kinect and
            // headset placeholders never do.
            if (sampleRate >= 48000)
                DrawFunctions.DrawCentered(spriteBatch, recommendedTexture, new Vector2(position.X, position.Y + recommendedY * scale), Color.White, scale);
        }
        private void DrawMicrophone(SpriteBatch spriteBatch, MicrophoneMenuItem microphone, Vector2 position, Color color, float scale)
        {
            Texture2D texture;
            // The Kinect entry is matched by name because it is not flagged as a headset.
            if (microphone.Name == "Kinect")
                texture = kinectTexture;
            else if (microphone.IsHeadset)
                texture = headsetTexture;
            else
                texture = microphoneTexture;

            DrawFunctions.DrawCentered(spriteBatch, texture, position, color, scale);

            // Position is a struct copy, so lifting it for the Kinect entry moves its name, status
            // and sample rate up without changing the caller's value.
            if (microphone.Name == "Kinect")
                position.Y -= Functions.PercentOfHeight(0.12);

            DrawFunctions.DrawStringCentered(spriteBatch, SaveLoad.Fonts.CaptionFont, microphone.Name, new Vector2(position.X, position.Y + nameY * scale), scale);
            DrawStatus(spriteBatch, microphone, position, scale);
            DrawSampleRate(spriteBatch, microphone.SampleRate, position, scale);
        }
        protected override void DrawSelectedCharacter(SpriteBatch spriteBatch, int transitionOffset)
        {
            selectedCharacterPosition = new Vector2(Functions.CenterX - transitionOffset, Functions.CenterY);

            MicrophoneMenuItem microphone = ((MicrophoneMenuItem)menuItemList[selectedCharacter]);
            // percentTransition = 1 - |offset| / spacing, e.g. offset 55 with spacing 220 gives
            // 0.75 and scale 1.075; at rest the selected entry is drawn at 1.1.
            percentTransition = 1 - Math.Abs((float)transitionOffset) / drummerSpacing;
            float scaling = .1f * percentTransition + 1;

            Color color;
            // The selected entry is plain white when active and in step with kinectMode; the
            // Kinect entry outside Kinect mode, a headset inside it and any inactive entry are
            // dimmed by NotActiveButHighlighted.
            if (microphone.IsActive)
            {
                if (microphone.Name == "Kinect")
                {
                    if (GameConstants.Instance().kinectMode)
                        color = Color.White;
                    else
                        color = (Functions.Color(Color.White, NotActiveButHighlighted));
                }
                else if (microphone.IsHeadset)
                {
                    if (GameConstants.Instance().kinectMode)
                        color = (Functions.Color(Color.White, NotActiveButHighlighted));
                    else
                        color = Color.White;
                }
                else
                    color = Color.White;
            }
            else
                color = (Functions.Color(Color.White, NotActiveButHighlighted));
            DrawMicrophone(spriteBatch, microphone, selectedCharacterPosition, color, scaling);

            DrawCallouts(spriteBatch, microphone.IsActive, Functions.CenterX);
        }
        /// <summary>
        /// Reads selectedCharacterPosition and percentTransition as DrawSelectedCharacter left
        /// them, so its values are current only when that method has run earlier in the same frame.
        /// </summary>
        protected override void DrawNonSelectedCharacters(SpriteBatch spriteBatch, Color darkened)
        {
            for (int i = 0; i < menuItemList.Count; i++)
            {
                if (i != selectedCharacter)
                {
                    int difference = i - selectedCharacter;

                    MicrophoneMenuItem microphone = ((MicrophoneMenuItem)menuItemList[i]);
                    // Entries sit at whole spacings from the selected one, e.g. index 3 with index
                    // 1 selected is two spacings to the right.
                    Vector2 position = new Vector2(selectedCharacterPosition.X + difference * drummerSpacing, selectedCharacterPosition.Y);

                    float scaling = 1;
                    // During a Left transition the next entry, during Right the previous one,
                    // grows by the complement of percentTransition, so at 0.75 it is drawn at
                    // 1.025 while the selected entry shrinks toward 1.
                    if ((transitionState == TransitionState.Left && i == selectedCharacter + 1)
                        || (transitionState == TransitionState.Right && i == selectedCharacter - 1))
                    {
                        float percent = 1 - percentTransition;
                        scaling = .1f * percent + 1;
                    }

                    Color color;
                    // Same rule as for the selected entry, but using the ActiveAndNotHighlighted
                    // and NotActiveAndNotHighlighted factors.
                    if (microphone.IsActive)
                    {
                        if (microphone.Name == "Kinect")
                        {
                            if (GameConstants.Instance().kinectMode)
                                color = Functions.Color(Color.White, ActiveAndNotHighlighted);
                            else
                                color = Functions.Color(Color.White, NotActiveAndNotHighlighted);
                        }
                        else if (microphone.IsHeadset)
                        {
                            if (GameConstants.Instance().kinectMode)
                                color = Functions.Color(Color.White, NotActiveAndNotHighlighted);
                            else
                                color = Functions.Color(Color.White, ActiveAndNotHighlighted);
                        }
                        else
                            color = Functions.Color(Color.White, ActiveAndNotHighlighted);
                    }
                    else
                        color = Functions.Color(Color.White, NotActiveAndNotHighlighted);
                    DrawMicrophone(spriteBatch, microphone, position, color, scaling);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Wraps one device, or none for a placeholder. Name, sample rate and headset flag are copied
    /// at construction, so setting Microphone later, as for the Kinect entry, changes the device
    /// but keeps the placeholder's label, 16000 rate and non-headset flag.
    /// </summary>
    internal class MicrophoneMenuItem
    {
        private string name;
        private Microphone microphone;
        private int sampleRate;
        private bool isHeadset;

        public Microphone Microphone { set { microphone = value; } }
        public bool IsPlaceholder { get { return microphone == null; } }
        public string Name { get { return name; } set { name = value; } }
        public int SampleRate { get { return sampleRate; } set { sampleRate = value; } }
        /// <summary>
        /// True only for a real device in the Started state; any exception while reading that state
        /// counts as inactive.
        /// </summary>
        public bool IsActive
        {
            get
            {
                if (microphone == null)
                    return false;

                try
                {
                    return microphone.State == MicrophoneState.Started;
                }
                catch
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Placeholders report Stopped; for a real device its own State is returned, which may
        /// throw and is caught in DrawStatus.
        /// </summary>
        public MicrophoneState State
        {
            get
            {
                if (microphone != null)
                    return microphone.State;
                else
                    return MicrophoneState.Stopped;
            }
        }
        public bool IsHeadset { get { return isHeadset; } set { isHeadset = value; } }

        public MicrophoneMenuItem(Microphone microphone)
        {
            this.microphone = microphone;
            this.name = microphone.Name;
            this.sampleRate = microphone.SampleRate;
            this.isHeadset = microphone.IsHeadset;
        }
        public MicrophoneMenuItem(string name, int sampleRate, bool isHeadset)
        {
            this.name = name;
            this.sampleRate = sampleRate;
            this.isHeadset = isHeadset;
        }
        /// <summary>
        /// Compares references, so only the exact device object matches.
        /// </summary>
        public bool Is(Microphone microphone)
        {
            return this.microphone == microphone;
        }
        /// <summary>
        /// Returns false for placeholders and entries already active; otherwise reports whether
        /// MicrophoneManager.FlipState succeeded.
        /// </summary>
        public bool Activate()
        {
            if(IsActive || microphone == null)
                return false;

            return MicrophoneManager.FlipState(microphone);
        }
        /// <summary>
        /// Flips only an active device and then returns true without checking what FlipState
        /// returned.
        /// </summary>
        public bool Deactivate()
        {
            if (IsActive)
            {
                MicrophoneManager.FlipState(microphone);
                return true;
            }

            return false;
        }
    }
}
