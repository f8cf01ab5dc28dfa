/*
 * Keeps the pairing channel number in a public external-storage text file of key=value lines, one
 * per brand, and copies it to and from ConfigurationManager. Every read re-parses the whole file
 * through ReadFile and ParseFileContent. A save reads the file, replaces only this brand's entry
 * and rewrites every line. On API 23 and above, a save made without storage permission is parked
 * in a field until the system's permission result reaches OnPermissionResultStatic, which forwards
 * it to the most recently constructed instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.App;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using ARC.Core;
using TeleCare.Hi.Services;
using TeleCare.Hi.Core.Services;

namespace TeleCare.Hi.Droid.Services
{
    public class SharedPairingChannel : BaseSharedPairingChannelService, ISharedPairingChannel
    {
        const int REQUEST_PAIRING_CHANNEL = 100;
        /// <summary>
        /// Set by each constructor call; the static permission callback forwards to whichever
        /// instance was created last.
        /// </summary>
        public static SharedPairingChannel _instance;
        private const string BrandName = "Siemens";
        public const string SHARED_FOLDER_NAME = "Taltalin";
        public static readonly string SHARED_FILE_NAME = "Settings.txt";
        public static bool _isPermissionCheckRequired = false;
        /// <summary>
        /// -1 means no save is waiting for a permission answer; otherwise it holds the requested
        /// number while the permission dialog is open.
        /// </summary>
        private int _pairingNumberToSaveAfterPermissions = -1;
        /// <summary>
        /// Starting path built by string concatenation; CreateExternalStorageDirectory replaces it
        /// with the file's absolute path before each write.
        /// </summary>
        private string _filePath = Android.OS.Environment.GetExternalStoragePublicDirectory(SharedPairingChannel.SHARED_FOLDER_NAME) + "/" + SharedPairingChannel.SHARED_FILE_NAME;

        public SharedPairingChannel() : base()
        {
            _instance = this;
        }

        /// <summary>
        /// Writes each entry as one key=value line, so {Siemens: 12} becomes the single line
        /// Siemens=12. Anything not in dict is lost, because the whole file is replaced.
        /// </summary>
        private void WriteToFile(Dictionary<string, string> dict)
        {
            //Clear all file contents
            ClearFileContents();

            var lines = dict.Select(kvp => kvp.Key + "=" + kvp.Value).ToArray();
            File.WriteAllLines(_filePath, lines);
        }

        /// <summary>
        /// Returns null both when the file is missing and when reading throws. An existing empty
        /// file gives an empty array.
        /// </summary>
        private string[] ReadFile()
        {
            string[] lines = null;

            try
            {
                if (FileExists())
                {
                    lines = File.ReadAllLines(_filePath);
                }
            }
            catch (Exception e)
            {
            }

            return lines;
        }

        /// <summary>
        /// Truncates the file to zero length, creating it if absent, and returns false instead of
        /// throwing when the write fails.
        /// </summary>
        private bool ClearFileContents()
        {
            bool result = true;
            try
            {
                File.WriteAllText(_filePath, string.Empty);
            }
            catch (Exception e)
            {
                result = false;
            }

            return result;
        }

        private bool FileExists()
        {
            return File.Exists(_filePath);
        }

        /// <summary>
        /// Returns null for a missing, unreadable or empty file, and otherwise a possibly empty
        /// dictionary. Only the text between the first and second '=' is kept, so the line a=b=c
        /// maps a to b.
        /// </summary>
        private Dictionary<string, string> ParseFileContent()
        {
            Dictionary<string, string> dict = null;

            String[] lines = ReadFile();
            if (lines != null && lines.Any())
            {
                // Each line is split on '='. A line with no '=' is skipped, and a duplicate key
                // keeps its last value.
                dict = new Dictionary<string, string>();
                foreach (var parts in lines.Select(l => l.Split('=')).Where(p => p.Length > 1))
                {
                    dict[parts[0]] = parts[1];
                }
            }

            return dict;
        }

        /// <summary>
        /// Makes sure the shared folder exists and points _filePath at the file inside it. Only an
        /// IOException turns the result false; other exceptions reach the caller.
        /// </summary>
        private bool CreateExternalStorageDirectory()
        {
            bool result = true;

            //Creates public directory with or without file path being specified
            Java.IO.File dir = Android.OS.Environment.GetExternalStoragePublicDirectory(SharedPairingChannel.SHARED_FOLDER_NAME);

            try
            {
                if (!dir.Exists())
                {
                    dir.Mkdirs();
                }

                Java.IO.File file = new Java.IO.File(dir, SharedPairingChannel.SHARED_FILE_NAME);
                _filePath = file.AbsolutePath;
            }
            catch (System.IO.IOException e)
            {
                result = false;
            }

            return result;
        }

        public void SetExistingPairingChannel()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            //Read what different devices are at this path
            dict = ParseFileContent();

            // Nothing changes when the brand entry is missing or its value is not a byte. For
            // example, Siemens=12 marks the device paired with address 12.
            if (dict != null && dict.Count > 0 && dict.ContainsKey(GetBrand()))
            {
                try
                {
                    // Convert.ToByte throws FormatException or OverflowException for values like
                    // "abc" or "300"; these are caught along with InvalidCastException.
                    byte pairingNumber = Convert.ToByte(dict[GetBrand()]);
                    ConfigurationManager.Instance.IsPaired = true;
                    ConfigurationManager.Instance.PairingAdress = pairingNumber;
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                {
                }
            }
        }

        private string GetBrand()
        {
            return SharedPairingChannel.BrandName;
        }

        public bool IsPairingChannelExists()
        {
            bool result = false;

            Dictionary<string, string> dict = ParseFileContent();
            if (dict != null && dict.Count > 0 && dict.ContainsKey(GetBrand()))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Reports a change only when the file has at least one entry. A missing or unparsable
        /// brand value counts as 0, so in that case the result is true exactly when the configured
        /// address is non-zero. With the file holding Siemens=5 and the address at 7, it returns
        /// true.
        /// </summary>
        public bool IsPairingChannelChanged()
        {
            bool result = false;

            Dictionary<string, string> dict = ParseFileContent();
            byte getBrandPC = 0;
            if (dict != null && dict.Count > 0)
            {
                if (dict.ContainsKey(GetBrand()))
                {
                    try
                    {
                        getBrandPC = Convert.ToByte(dict[GetBrand()]);
                    }
                    catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                    {
                    }
                }
                if (getBrandPC != ConfigurationManager.Instance.PairingAdress)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns 0 when the file, the brand entry or a valid byte value is missing, which looks
        /// the same as a stored value of 0.
        /// </summary>
        public byte GetPairingChannelID()
        {
            Dictionary<string, string> dict = ParseFileContent();
            byte pairingNumber = 0;
            if (dict != null && dict.Count > 0 && dict.ContainsKey(GetBrand()))
            {
                try
                {
                    pairingNumber = Convert.ToByte(dict[GetBrand()]);
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                {
                }
            }

            return pairingNumber;
        }

        public void SavePairingChannelID(int pairingNumber)
        {
            #region "PermissionCheck"

            // Below API 23, storage permission is granted at install, so the save runs directly.
            if ((int)Build.VERSION.SdkInt >= 23) //Api 23 and above require runtime permissions
            {
                if (IsPermissionAlreadyGranted(Android.Manifest.Permission.WriteExternalStorage) == true)
                {
                    SavePairingChannelAfterPermissionCheck(pairingNumber);
                }
                else
                {
                    // The number waits here until OnPermissionResult receives the answer for
                    // request code 100.
                    this._pairingNumberToSaveAfterPermissions = pairingNumber;
                    RequestPermissions(Android.Manifest.Permission.WriteExternalStorage);
                }
            }
            else
            {
                SavePairingChannelAfterPermissionCheck(pairingNumber);
            }
            #endregion

        }

        /// <summary>
        /// The guard tests the configured address, not pairingNumber, so a save made while
        /// ConfigurationManager holds 0 writes nothing.
        /// </summary>
        private void SavePairingChannelAfterPermissionCheck(int pairingNumber)
        {
            Dictionary<string, string> dict = ParseFileContent();
            if (dict == null)
            {
                dict = new Dictionary<string, string>();
            }
            //Only save when the current pairing address is not zero
            if (ConfigurationManager.Instance.PairingAdress != 0)
            {
                // Remove followed by Add replaces this brand's entry without the duplicate-key
                // exception Add alone would throw, and keeps other brands' entries.
                dict.Remove(GetBrand());
                dict.Add(GetBrand(), pairingNumber.ToString());

                // The file is written only after the folder exists and _filePath has been updated.
                bool result = CreateExternalStorageDirectory();

                if (result)
                {
                    WriteToFile(dict);
                }
            }
        }

        private bool IsPermissionAlreadyGranted(string permission)
        {
            return ContextCompat.CheckSelfPermission(Application.Context, permission) == Android.Content.PM.Permission.Granted;
        }

        void RequestPermissions(string permission)
        {
            //Finally request permissions with the list of permissions and Id
            string[] PermissionsLocation =
            {
                permission,
            };

            // Request code 100 lets OnPermissionResult ignore answers to other permission
            // requests. The Xamarin.Forms context, cast to Activity, is used as the requesting
            // activity.
            ActivityCompat.RequestPermissions(Xamarin.Forms.Forms.Context as Activity, PermissionsLocation, SharedPairingChannel.REQUEST_PAIRING_CHANNEL);
        }

        /// <summary>
        /// Entry point for the activity's permission callback, which has no instance reference; it
        /// forwards to _instance.
        /// </summary>
        public static void OnPermissionResultStatic(int requestCode,
                                               string[] permissions,
                                               [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            _instance.OnPermissionResult(requestCode, permissions, grantResults);
        }

        public void OnPermissionResult(int requestCode,
                                               string[] permissions,
                                               [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            bool isPermissionGranted = false;

            if (requestCode == SharedPairingChannel.REQUEST_PAIRING_CHANNEL)
            {
                // Results are read pairwise, so arrays of unequal length are treated as not
                // granted.
                if (permissions.Length == grantResults.Length)
                {
                    for (int i = 0; i < permissions.Length; i++)
                    {
                        //Is requested permission shared location and shared location permission is granted
                        if (permissions[i].Equals(Android.Manifest.Permission.WriteExternalStorage) &&
                            grantResults[i] == Android.Content.PM.Permission.Granted)
                        {
                            isPermissionGranted = true;
                        }
                    }
                }
            }

            // An empty permissions array, which Android sends when the request is interrupted,
            // keeps the pending number. Any other answer clears it to -1, even a denial or an
            // answer to another request code.
            if (permissions.Length > 0)
            {
                if (isPermissionGranted == true)
                {
                    SavePairingChannelAfterPermissionCheck(_pairingNumberToSaveAfterPermissions);
                }

                _pairingNumberToSaveAfterPermissions = -1;
            }
        }

        /// <summary>
        /// Explicit interface member that forwards to the base class's SyncPairingChannel.
        /// </summary>
        void ISharedPairingChannel.SyncPairingChannel(ISharedPairingChannel sharedPairingChannelService)
        {
            base.SyncPairingChannel(sharedPairingChannelService);
        }
    }
}
