/*
 * Stores each save as numbered slot files in a directory next to the save path, and keeps a write
 * count and hash for each slot in a native key store reached through imported functions.
 * GetSaveFileName builds slot file paths and GetKeyForSavePath builds store keys. Each record is
 * the text "count;base64hash", written by WriteSaveFileInfo and parsed back by GetSaveFileInfo.
 * ReadSaveFileInfo returns slot records with the highest count first, while CopySave and
 * DeleteSave move or remove slot files and their records together. Paths must be absolute and
 * contain a Documents, Library or tmp segment.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using StorageManager;

namespace Zenmetor.StorageManagerInternals {
	public static class StorageManagerImplementation {
		
        #region Functions to be provided via native code
        /// <summary>
        /// Returns a pointer to an ANSI string; GetSaveFileInfo treats an empty string as no record
        /// for the key.
        /// </summary>
        [DllImport("__Internal")]
        public static extern IntPtr GetSafeDataForKey(string key);
        [DllImport("__Internal")]
        public static extern bool SetSafeDataForKey(string key, string data);
        [DllImport("__Internal")]
        public static extern void DeleteSafeDataForKey(string key);
        /// <summary>
        /// Returns the number of bytes written, which WriteFile compares with the size it asked
        /// for.
        /// </summary>
        [DllImport("__Internal")]
        public static extern int  WriteDataToFile(string path, IntPtr data, int size);
        #endregion

		#region Constants
		
		/// <summary>
		/// Slots run from 0 to backupsCount inclusive, so the value 1 gives two slot files per
		/// save.
		/// </summary>
		private static int backupsCount							= 1;
		
		public static string firstSaveName						= "file1.sav";
		
		public static string secondSaveName						= "file2.sav";
		
		
		/// <summary>
		/// Byte length of the zero-filled hash returned for a slot that has no stored record.
		/// </summary>
		private static int _hashsize							= 32;
		
		#endregion
		
		#region Static Variables
		
		/// <summary>
		/// Compares in descending order of count, so after sorting the slot with the highest count
		/// comes first.
		/// </summary>
		private static Comparison<SaveFileInfo> sx		= 
		delegate(SaveFileInfo si1, SaveFileInfo si2) {
			return si2.count.CompareTo(si1.count);
			
		};
		
		#endregion
		
		#region Private methods and variables
		
		private static string[] ParsePath(string savePath)
		{
			string directoryPath	=	Path.GetDirectoryName(savePath);
			string saveFilename		=	Path.GetFileNameWithoutExtension(savePath);
			string saveExtension	=	Path.GetExtension(savePath);
		
			return new string [] {directoryPath, saveFilename, saveExtension};
		}
		
		/// <summary>
		/// For "/a/Documents/game.sav" and index 0 this yields
		/// "/a/Documents/game.sav.dir/game0.sav", with the index placed between the file name and
		/// its extension.
		/// </summary>
		private static string GetSaveFileName(string savePath, int index) {
			
			string[] components			= ParsePath(savePath);
			
			string filepath				= GetSaveDirectory(components[0], components[1], components[2]);
	
			string filename				= string.Format("{0}{1}{2}",  components[1], index, components[2]);
			
			return Path.Combine(filepath, filename);
		}
		
		private static string GetSaveDirectory(string savePath)
		{
			string[] components			= ParsePath(savePath);
			return GetSaveDirectory(components[0], components[1], components[2]);
		}
		
		private static string GetSaveDirectory(string path, string filename, string extension)
		{
			// Keeps the extension in the directory name, so "game" and ".sav" give "game.sav.dir".
			return Path.Combine(path, string.Format("{0}{1}.dir", filename, extension));			
		}
		
		#endregion
		
		#region Interface
		
		/// <summary>
		/// Every slot gets an entry even when it has no record. Such entries have loaded false and
		/// count 0, so they sort after any slot with a positive count.
		/// </summary>
		public static SaveFileInfo[] ReadSaveFileInfo(string savePath)
		{
			List<SaveFileInfo> saveInfos			= new List<SaveFileInfo>();
			
			for (int i=0; i<=backupsCount; i++)
			{
				string fileName						= GetSaveFileName(savePath, i);
				
				saveInfos.Add(GetSaveFileInfo(fileName));
			}
			
			saveInfos.Sort(sx);
			
			return saveInfos.ToArray();
		}
		
		public static void DeleteSave(string savePath)
		{
			for (int i=0; i<=backupsCount; i++)
			{
				string fileName							= GetSaveFileName(savePath, i);
				DeleteFileInfo(fileName);
			}
			
			// The recursive delete removes the slot files together with their directory.
			Directory.Delete(GetSaveDirectory(savePath), true);
		}

		public static void CopySave(string from, string to)
		{
			string saveDirectory					= GetSaveDirectory(to);
			
			// Clearing the target first leaves no slot files from an earlier save behind, and
			// File.Copy below then writes only to files that do not exist yet.
			if (Directory.Exists(saveDirectory))
			{
				Directory.Delete(saveDirectory, true);
			}
			
			Directory.CreateDirectory(saveDirectory);
			
			for (int i=0; i <= backupsCount; i++)
			{
				SaveFileInfo	info				= GetSaveFileInfo(GetSaveFileName(from, i));
				if (info.loaded)
				{
					File.Copy(GetSaveFileName(from, i),GetSaveFileName(to,i));
					
					// Write a copy of the save info for the "to" file
					SaveFileInfo	toInfo			= new SaveFileInfo(GetSaveFileName(to, i), info.hash, info.count);					
					WriteSaveFileInfo(toInfo);
				}
			}
		}
		
		private static SaveFileInfo GetSaveFileInfo(string path)
		{
			int count			= 0;
			byte[] hash			= new byte[_hashsize];
					
			string keyID		= GetKeyForSavePath(path);
			
			string dataString	= Marshal.PtrToStringAnsi(GetSafeDataForKey(keyID));
			bool loaded			= false;
			
			// A record must split into exactly two fields, a decimal count and Base64 hash; any
			// other shape raises StorageManagerException.
			if (!dataString.Equals(string.Empty))
			{
				string[] dataStrings	= dataString.Split(new char []{';'});
				if (dataStrings.Length != 2)
					throw new StorageManagerException("KeyChain data Corrupted");
				try {
					count			= System.Convert.ToInt32(dataStrings[0], 10);
					hash			= System.Convert.FromBase64String(dataStrings[1]);

					loaded			= true;
				} catch {
					throw new StorageManagerException("KeyChain data Corrupted");
				}
			}
			
			return new SaveFileInfo(path, hash, count, loaded);
		}
		
		public static bool WriteSaveFileInfo(SaveFileInfo saveInfo)
		{
			string countString			= saveInfo.count.ToString();
			string hashString			= System.Convert.ToBase64String(saveInfo.hash);
			
			// The key comes from the slot path, so a record stays tied to the path string and not
			// to the file contents.
			return SetSafeDataForKey(GetKeyForSavePath(saveInfo.filepath), string.Format("{0};{1}", countString, hashString));
		}		
		
		public static void WriteFile(string filepath, byte[] data)
		{
			string folder				= new FileInfo(filepath).Directory.FullName;
			if (!Directory.Exists(folder))
				Directory.CreateDirectory(folder);
			
            // The bytes are copied to unmanaged memory for the native writer, and the buffer is
            // freed on both the failure path and the success path.
            IntPtr ptr  = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, ptr, data.Length);
			if (WriteDataToFile(filepath, ptr, data.Length) != data.Length)
            {
                Marshal.FreeHGlobal(ptr);
				throw new IOException("Error occured while trying to write file");
            }
            Marshal.FreeHGlobal(ptr);

		}
		
		public static byte[] ReadFile(string filepath)
		{
			return File.ReadAllBytes(filepath);
		}

		private static string GetKeyForSavePath(string savePath)
		{
			if (Path.IsPathRooted(savePath))
			{
                // On Mac OSX, we can only write in those paths...
                // Though ~/Library/ is considered writable but that has no effect on final build.
                string[] PossiblePath   = new string[]
                {
                    "/Documents/",
                    "/Library/",
                    "/tmp/"
                };

                // The first listed segment found in the path marks where the key starts. For
                // example, "/var/app/Documents/game.sav.dir/game0.sav" gives
                // "StorageManager:/Documents/game.sav.dir/game0.sav", so the part of the path
                // before the segment never enters the key.
                int index   = -1;
                foreach (string path in PossiblePath)
                {
                    index   = savePath.IndexOf(path);
                    if (index >= 0)
                        break;
                }

                if (-1 == index)
                    throw new StorageManagerException("The file path "+savePath+" is invalid on iOS");

				return "StorageManager:"+savePath.Substring(index);
			}
			else
				throw new StorageManagerException("Cannot use relative file path for access on iOS");
		}
		
		public static void SetNoBackupFlag(string filepath, bool value)
		{
            if (value)
            {
                // The flag is set on the save directory rather than on the given file, so it
                // covers every slot.
                UnityEngine.iPhone.SetNoBackupFlag(GetSaveDirectory(filepath));
            }
            else
            {
                UnityEngine.iPhone.ResetNoBackupFlag(GetSaveDirectory(filepath));
            }
		}
		
		private static void DeleteFileInfo(string path)
		{
			DeleteSafeDataForKey(GetKeyForSavePath(path));
		}
		
		#endregion
		
		/// <summary>
		/// Holds one slot's path, stored hash and count; loaded tells whether a record was found in
		/// the store.
		/// </summary>
		public class SaveFileInfo
		{
			public				string			filepath	{ get { return _filepath; } }
			public				byte[]			hash;
			public				int				count;
			public				bool			loaded;
			
			private				string			_filepath;
			
			/// <summary>
			/// This constructor always marks the info as loaded; CopySave uses it for records it is
			/// about to write.
			/// </summary>
			public SaveFileInfo(string filepath, byte[] hash, int count)
			{
				_filepath				= filepath;
				this.hash				= hash;
				this.count				= count;
				
				loaded					= true;
			}
			
			public SaveFileInfo(string filepath, byte[] hash, int count, bool loaded)
			{
				_filepath				= filepath;
				this.hash				= hash;
				this.count				= count;
				
				this.loaded				= loaded;
			}
		}
	}
	
}
