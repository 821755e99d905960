/*
 * Holds the preferences in static fields: a language index, a flags bitmask and an array of
 * achievement flag words. It persists them to a fixed-length binary file. Changes reach disk
 * through Commit, which writes at once or, between BeginCommitGroup and EndCommitGroup, only
 * records that a write is owed and writes once at the end. Load reads the file and falls back to
 * SetDefaults when it is missing, unreadable or has another version. The achievement queries look
 * for entries that are finished but not shown, and the result is cached in hasAchievement.
 */
using System;
using System.IO;

namespace VelroNor
{
	public static class PlayerPrefs
	{
		public static readonly string ProfileSavePath = "/Documents/Trader.prefs";
		public static readonly string ProfileTempPath = "/Documents/Trader.temp";
		public static readonly string SlotPathTemplate = "/Documents/Slot_{0}.tradersavegame";

		/// <summary>
		/// Written as the first Int32 of the prefs file; a file whose first value differs is
		/// replaced by defaults on load.
		/// </summary>
		public const int VERSION_CURRENT = 11;
		
		private static bool inCommit = false;
		private static bool commitedInGroup = false;
		
		public static bool hasAchievement;
		
		/// <summary>
		/// Each entry is an AchFlags bitmask indexed by achievement id. All entries are persisted,
		/// so changing the length changes the file layout.
		/// </summary>
		public static AchFlags[] achievements = new AchFlags[16];
		
		public static bool HasSaveGame(int slot)
		{
			string path = string.Format(SlotPathTemplate, slot);
			return File.Exists(path);
		}
		
		#region WRITE / READ SETTINGS
		private static PlayerPrefsFlags flags;
		private static int languageID;
		
		#region FLAGS
		public static bool IsFlagEnabled (PlayerPrefsFlags f) 
		{
			return (flags & f) != 0;
		}
		
		public static void EnableFlag (PlayerPrefsFlags _flag, bool state)
		{
			if (state) 
				flags |= _flag;
			else 
				flags &= ~_flag;
			Commit();
		}
		
		#endregion
		#region PREFS ACCESS
		public static PlayerPrefsFlags Flags
		{
			get { return flags; }
			set { flags = value; Commit();}
		}
		
		public static int LanguageID
		{
			get { return languageID; }
			set 
			{ 
				languageID = value; 
				// Marking the language as forced stops later SetLanguageHint calls from overriding
				// it. Outside a commit group, both the flag change and the next line write the
				// file.
				EnableFlag(PlayerPrefsFlags.LanguageForced, true); 
				Commit();
			}
		}
		
		public static bool ShowSubtitles
		{
			get { return languageID > 0; }// LanguageId 0 is default language - let's disable subtitles for it.
		}
		
		public static int GetLanguageId(string langName)
		{
			switch (langName)
			{
				case "en-GB": return 0;
				case "en-US": return 1;
				case "fr-FR": return 4;
				case "es-ES": return 3;
				case "de-DE": return 2;
				// Unlisted names fall back to 1, the same id as "en-US".
				default: return 1;
			}
		}
		#endregion
		#region DEVICE SPECIFIC
		public static void SetLanguageHint(string langId)
		{
			// A hint only sets languageID in memory and does not commit.
			if ((flags & PlayerPrefsFlags.LanguageForced) == PlayerPrefsFlags.LanguageForced)
				return;
			languageID = GetLanguageId(langId);
		}
		#endregion
		#region SERIALIZATION
		public static void Load()
		{
			bool prefsLoaded = false;
			try
			{
				LoadPrefs();
				prefsLoaded = true;
			} 
			catch (Exception) {
				// Clears inCommit in case the failure left a commit group open, so later Commit
				// calls write again.
				inCommit = false;
			} 

			if (!prefsLoaded)
			{
				SetDefaults();
			}
		}
		
		public static void SetDefaults()
		{
			// Grouping turns any Commit calls made while the defaults are assigned into at most
			// one write at EndCommitGroup.
			BeginCommitGroup();
			languageID = 0; 			// Default
			flags = PlayerPrefsFlags.AudioEnabled;	// Flags enabled by default

			achievements[0] = (AchFlags)0;
			achievements[1] = (AchFlags)0;
			achievements[2] = (AchFlags)0;
			achievements[3] = (AchFlags)0;
			achievements[4] = (AchFlags)0;
			achievements[5] = (AchFlags)0;
			achievements[6] = (AchFlags)0;
			achievements[7] = (AchFlags)0;
			achievements[8] = (AchFlags)0;
			achievements[9] = (AchFlags)0;
			achievements[10] = (AchFlags)0;
			achievements[PlayerPrefs.VERSION_CURRENT] = (AchFlags)0;
			achievements[12] = (AchFlags)0;
			achievements[13] = (AchFlags)0;
			achievements[14] = (AchFlags)0;
			achievements[15] = (AchFlags)0;
			hasAchievement = HasAchievementToShow();
			EndCommitGroup();
		}
		
		public static void BeginCommitGroup()
		{
			inCommit = true;
			commitedInGroup = false;
		}
		
		public static void EndCommitGroup()
		{
			inCommit = false;
			if (commitedInGroup) Commit();
		}
		
		public static void Commit()
		{
			if (inCommit) {
				commitedInGroup = true; 
			} else {
				try{
					CommitPrefs();
				}
				catch(Exception){
				}
			}
		}
		
		private static void LoadPrefs()
		{
			// A temp file without a main file means CommitPrefs stopped after deleting the old
			// file but before the move. The temp file was already closed, so it is promoted.
			if(!File.Exists(ProfileSavePath) && File.Exists(ProfileTempPath)) {
				File.Move(ProfileTempPath, ProfileSavePath);
			}

			// The file is closed also when a short file throws, so the defaults can replace it.
			using (PSSBinaryReader fileIn = new PSSBinaryReader(File.OpenRead(ProfileSavePath)))
			{
				// The layout is 19 Int32 values: version, languageID, flags, then one per
				// achievements entry. A missing or short file throws, and Load then falls back to
				// defaults.
				int version = fileIn.ReadInt32();
			
				if (version != PlayerPrefs.VERSION_CURRENT)//file from older/newer app version, load default values
				{
					fileIn.Close();
					SetDefaults();
				}
				else
				{
					languageID = fileIn.ReadInt32();
					flags = (PlayerPrefsFlags)fileIn.ReadInt32();
					for(int i = 0; i < achievements.Length; ++i){
						achievements[i] = (AchFlags)fileIn.ReadInt32();
					}
					hasAchievement = HasAchievementToShow();
					fileIn.Close();
				}
			}
		}
		
		private static void CommitPrefs()
		{
			// Written to a temp file first so a crash mid-write never leaves a truncated main
			// file.
			// A failed write still closes the temp file, so the next commit can replace it.
			using (PSSBinaryWriter fileOut = new PSSBinaryWriter(File.Open(ProfileTempPath, FileMode.Create)))
			{
				fileOut.Write(PlayerPrefs.VERSION_CURRENT);
				fileOut.Write(languageID);
				fileOut.Write((int)flags);
				for(int i = 0; i < achievements.Length; ++i){
					fileOut.Write((int)achievements[i]);
				}
				fileOut.Close ();
			}
			
			// File.Move throws when the target exists, so the old file must be deleted first.
			if(File.Exists(ProfileSavePath))
				File.Delete(ProfileSavePath);
			File.Move(ProfileTempPath, ProfileSavePath);
		}

		public static void SetAchFinished(int id)
		{
			// The ref local updates the array element in place. An id outside 0–15 throws
			// IndexOutOfRangeException. Neither this method nor SetAchShown commits, so a later
			// Commit is needed to persist the change.
			ref AchFlags achFlags = ref achievements[id];
			achFlags |= AchFlags.Finished;
			hasAchievement = HasAchievementToShow();
		}
		
		public static void SetAchShown(int id)
		{
			ref AchFlags achFlags = ref achievements[id];
			achFlags |= AchFlags.Shown;
			hasAchievement = HasAchievementToShow();
		}
		
		public static bool IsAchievementFinished(int id)
		{
			return (achievements[id] & AchFlags.Finished) == AchFlags.Finished;
		}
		
		public static bool IsAchievementShown(int id)
		{
			return (achievements[id] & AchFlags.Shown) == AchFlags.Shown;
		}
		
		private static bool HasAchievementToShow()
		{
			for(int i = 0; i < achievements.Length; ++i)
			{
				//if not shown, but finished
				if(IsAchievementFinished(i) && !IsAchievementShown(i))
				{
					return true;
				}
			}
			
			return false;
		}
		
		
		/// <summary>
		/// Returns the lowest index that is finished but not yet shown, or -1 when there is none.
		/// For example, with Finished on 2 and 5 and 2 already shown, the result is 5.
		/// </summary>
		public static int GetFinishedAchievementID()
		{
			for(int i = 0; i < achievements.Length; ++i)
			{
				//if not shown, but finished
				if(IsAchievementFinished(i) && !IsAchievementShown(i))
				{
					return i;
				}
			}
			
			return -1;
		}
		#endregion
		#endregion
	}
}
