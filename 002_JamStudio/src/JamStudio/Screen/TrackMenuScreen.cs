/*
 * Base screen for choosing which recorded tracks an action applies to. The menu holds a select-all
 * entry, one entry per track, and a confirm entry. trackIds, trackAudioList and checkedOff are
 * parallel lists, indexed by menu position minus one. Moving onto a track previews its audio and
 * highlights it on TimeBarMic, and checking a track adds it to TimeBarMic's highlight list.
 * Confirm gathers the checked ids and hands them to the derived class's Execute, or shows the
 * no-selection message when none are checked.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoEngine.GameStateManagement;
using Microsoft.Xna.Framework.Audio;
using JamStudio.Recording;

namespace JamStudio.Screen
{
	/// <summary>
	/// Base menu screen for selecting recorded tracks.
	/// </summary>
	abstract class TrackMenuScreen : MenuScreen
	{
		/// <summary>
		/// Track ids in menu order, either read from each segment's id or supplied by the caller to
		/// match trackList entry for entry.
		/// </summary>
		List<int> trackIds = new List<int>();
		List<AudioSegment> trackAudioList;
		/// <summary>
		/// Selection flags, one per track, in the same order as trackIds.
		/// </summary>
		List<bool> checkedOff = new List<bool>();
		/// <summary>
		/// Mono preview voice at the current sample rate; it is recreated when a track with a
		/// different rate is previewed.
		/// </summary>
		DynamicSoundEffectInstance dynamicSound;
		int sampleRate;
		string noSelectionMessage;

		/// <summary>
		/// Constructor.
		/// </summary>
		public TrackMenuScreen(string title, string confirmText, string noSelectionMessage, List<AudioSegment> trackList, bool startSelected)
			: base(title)
		{
			for (int track = 0; track < trackList.Count; track++)
				trackIds.Add(trackList[track].id);
			Initialize(confirmText, noSelectionMessage, trackList, startSelected);
		}

		public TrackMenuScreen (string title, string confirmText, string noSelectionMessage, List<AudioSegment> trackList, List<int> trackIds, bool startSelected)
			: base(title)
		{
			this.trackIds = trackIds;
			Initialize(confirmText, noSelectionMessage, trackList, startSelected);
		}

		private void Initialize (string confirmText, string noSelectionMessage, List<AudioSegment> trackList, bool startSelected)
		{
			this.noSelectionMessage = noSelectionMessage;

			AddMenuEntry("Select/deselect all", OnSelectAll);
			for (int track = 0; track < trackList.Count; track++)
			{
				string trackNumber = "Track " + trackIds[track];
				if (startSelected)
				{
					trackNumber += " SELECTED";
					checkedOff.Add(true);
				}
				else
					checkedOff.Add(false);
				AddMenuEntry(trackNumber, OnSelect);
			}
			// Index 1 is the first track entry, right after select-all.
			MenuEntries[1].Spacer = true;
			AddMenuEntry(confirmText, OnConfirm, true);

			trackAudioList = trackList;
			// The preview voice starts at the first track's rate.
			sampleRate = trackList[0].sampleRate;
			dynamicSound = new DynamicSoundEffectInstance(sampleRate, AudioChannels.Mono);
		}

		protected override void OnNavigate ()
		{
			// Any earlier preview stops before the next one can start.
			dynamicSound.Stop();
			// Only track entries play a preview; select-all and confirm clear the single highlight
			// with -1.
			if (MenuEntries[SelectedEntry].Text.StartsWith("Track "))
			{
				// Any exception during preview is ignored, so navigation carries on without sound.
				try
				{
					// The menu index minus one gives the track index; for example, entry 3 is list
					// position 2.
					AudioSegment audio = trackAudioList[selectedEntry - 1];
					if (sampleRate != audio.sampleRate)
					{
						sampleRate = audio.sampleRate;
						dynamicSound = new DynamicSoundEffectInstance(sampleRate, AudioChannels.Mono);
					}
					// The whole track's audio goes in as a single buffer.
					dynamicSound.SubmitBuffer(trackAudioList[selectedEntry - 1].audioData);
					dynamicSound.Play();

					TimeBarMic.Highlight = trackIds[selectedEntry - 1];
				}
				catch { }
			}
			else
				TimeBarMic.Highlight = -1;
		}

		private void CheckOff(int track)
		{
			checkedOff[track] = true;
			// The track index plus one gives its menu entry, because select-all sits at index 0.
			MenuEntries[track + 1].Text = string.Format("Track {0} SELECTED", trackIds[track]);
			TimeBarMic.HighlightList.Add(trackIds[track]);
		}

		private void Uncheck(int track)
		{
			checkedOff[track] = false;
			MenuEntries[track + 1].Text = "Track " + trackIds[track];
			TimeBarMic.HighlightList.Remove(trackIds[track]);
		}

		void OnSelectAll(object sender, PlayerIndexEventArgs e)
		{
			// Starts by assuming every track is checked, and the first unchecked track ends the
			// scan. So select-all unchecks everything only when all tracks are checked; otherwise
			// it checks them all.
			bool unselectAll = true;
			foreach (bool check in checkedOff)
			{
				if (!check)
				{
					unselectAll = false;
					break;
				}
			}
			if (unselectAll)
			{
				for (int track = 0; track < checkedOff.Count; track++)
					Uncheck(track);
			}
			else
			{
				for (int track = 0; track < checkedOff.Count; track++)
					CheckOff(track);
			}
		}

		void OnSelect(object sender, PlayerIndexEventArgs e)
		{
			// Maps the chosen menu entry back to its track index and flips that track.
			int track = selectedEntry - 1;
			if (checkedOff[track])
				Uncheck(track);
			else
				CheckOff(track);
		}

		void OnConfirm(object sender, PlayerIndexEventArgs e)
		{
			// Ids are collected in menu order, which becomes the order passed to Execute.
			List<int> selectedTracks = new List<int>();
			for (int index = 0; index < checkedOff.Count; index++)
			{
				if (checkedOff[index])
				{
					int selectedTrack = trackIds[index];
					selectedTracks.Add(selectedTrack);
				}
			}

			if (selectedTracks.Count == 0)
				ScreenManager.AddNotificationBox(noSelectionMessage);
			else
				Execute(selectedTracks);
		}

		/// <summary>
		/// Executes an action on the selected tracks.
		/// </summary>
		/// <param name="selectedTracks">List of IDs of the selected tracks.</param>
		protected abstract void Execute(List<int> selectedTracks);

		public override void ExitScreen()
		{
			// Clears both timeline highlights and stops the preview so neither outlasts the
			// screen, then lets the base close it.
			TimeBarMic.Highlight = -1;
			TimeBarMic.HighlightList.Clear();
			dynamicSound.Stop();
			base.ExitScreen();
		}
	}
}
