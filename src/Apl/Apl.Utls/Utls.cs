/*
 * Shared helpers for the settings screens: name constants for sound, image and message choices, a
 * hex-string check, a byte-for-byte file comparison, a builder for eleven combo box option lists,
 * and image loading with a fallback picture. GetNotifyCharacterImage calls GetFileName to find a
 * file by base name with any extension, and falls back to the no_image file when none is found.
 * Most methods catch exceptions, print them to Console and return a default; FileCompare lets
 * file-open errors reach the caller.
 */
using System;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Configuration;
using System.IO;
using Microsoft.VisualBasic;
using System.Speech.Synthesis;
using System.Collections.ObjectModel;
using SettingsNotifyMe.Properties;

namespace Apl.Utls
{
    public class Utls
    {
        // Helper Method
        //! Default Setting File Name
        public const string Non = "non";
        /// <summary>
        /// Base name of the fallback picture that GetNotifyCharacterImage loads when the requested
        /// image has no file.
        /// </summary>
        public const string NoImage = "no_image";
        public const string SpecialAlarmDefaultName = "special_alarm_default";
        public const string NormalAlarmDefaultName = "normal_alarm_default";
        public const string ImportantNoticeDefaultName = "important_notice_default";
        public const string NewsDefaultName = "general_information_default";
        public const string SpecialTrainingDefaultName = "training_1_default";
        public const string NormalTrainingDefaultName = "training_2_default";
        public const string CalloutImageDefaultName = "callout_image_default";
        //! User Setting File Name
        public const string SpecialAlarmUserName = "special_alarm_user";
        public const string NormalAlarmUserName = "normal_alarm_user";
        public const string ImportantNoticeUserName = "important_notice_user";
        public const string NewsUserName = "general_information_user";
        public const string SpecialTrainingUserName = "training_1_user";
        public const string NormalTrainingUserName = "training_2_user";
        public const string CalloutImageUserName = "callout_image_user";
        //! Notification Kind

        public const string SpecialAlarm = "Special Alarm";
        public const string NormalAlarm = "Normal Alarm";
        public const string ImportantNotice = "Important Notification";
        public const string News = "General Information";
        public const string SpecialTraining = "Training 1";
        public const string NormalTraining = "Training 2";

        /// <summary>
        /// Fixed first entry of the speech text list, value 0.
        /// </summary>
        public const string SpeechText = "Check one two";

        /// <summary>
        /// 文字列が16進数かどうかチェックを行う
        /// </summary>
        /// <param name="str">16進数かどうかをチェックする文字列</param>
        /// <returns>
        /// true:16進数
        /// false:16進数でない
        /// </returns>
        public static bool IsHexString(String str)
        {
            bool ret = false;

            try
            {
                // A null or empty string counts as not hex.
                if (String.IsNullOrEmpty(str))
                {
                    return ret;
                }

                foreach (char c in str)
                {
                    // Uri.IsHexDigit accepts 0-9, a-f and A-F, so "1aF" passes while "0x1A" fails
                    // at 'x'.
                    if (!Uri.IsHexDigit(c))
                    {
                        return ret;
                    }
                }

                ret = true;
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }

            return ret;
        }

        public static bool FileCompare(string file1, string file2)
        {
            // Paths are compared as exact strings, so the same file spelled two different ways is
            // still opened and read.
            if (file1 == file2)
            {
                return true;
            }

            // Both files are opened before the try, so a missing file throws to the caller instead
            // of being logged.
            FileStream fs1 = new FileStream(file1, FileMode.Open);
            FileStream fs2 = new FileStream(file2, FileMode.Open);
            int fv1, fv2;
            bool ret = false;

            try
            {
                // A length mismatch returns at once; the finally block still closes both streams.
                if (fs1.Length != fs2.Length)
                {
                    return false;
                }

                // Reads one byte from each file until they differ or the end (-1) is reached; with
                // equal lengths both reach -1 together, so identical files end with fv1 == fv2 ==
                // -1.
                do
                {
                    fv1 = fs1.ReadByte();
                    fv2 = fs2.ReadByte();
                }while(fv1 == fv2 && fv1 != -1);

                if (fv1 == fv2)
                {
                    ret = true;
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
            finally
            {
                fs1.Close();
                fs2.Close();
            }

            return ret;
        }

        /// <summary>
        /// The caller must pass outer arrays with at least 11 slots. Each slot i receives item
        /// names and a parallel array of values, where each value equals the item's position. Slots
        /// 0-5 and 8 are sound choices: none, default, then three user files.
        /// </summary>
        public static void SetComboBoxDef(ref string[][] ComboBoxItemNameDef, ref int[][] ComboBoxItemSettingValueDef, Apl.Settings.XmlSettings SettingsNotifyMeSettingsFile)
        {
            try
            {
                //! Set Special Notify Alarm Tone Kind
                ComboBoxItemNameDef[0] = new string[] {Non,
                                                       SpecialAlarmDefaultName,
                                                       SpecialAlarmUserName + "1",
                                                       SpecialAlarmUserName + "2",
                                                       SpecialAlarmUserName + "3"};
                // e.g. value 2 selects special_alarm_user1.
                ComboBoxItemSettingValueDef[0] = new int[] {0, 1, 2, 3, 4};

                //! Set Normal Notify Alarm Tone Kind
                ComboBoxItemNameDef[1] = new string[] {Non,
                                                       NormalAlarmDefaultName,
                                                       NormalAlarmUserName + "1",
                                                       NormalAlarmUserName + "2",
                                                       NormalAlarmUserName + "3"};
                ComboBoxItemSettingValueDef[1] = new int[] {0, 1, 2, 3, 4};

                //! Set Important Notice Notify Alarm Tone Kind
                ComboBoxItemNameDef[2] = new string[] {Non,
                                                       ImportantNoticeDefaultName,
                                                       ImportantNoticeUserName + "1",
                                                       ImportantNoticeUserName + "2",
                                                       ImportantNoticeUserName + "3"};
                ComboBoxItemSettingValueDef[2] = new int[] {0, 1, 2, 3, 4};

                //! Set News Notify Alarm Tone Kind
                ComboBoxItemNameDef[3] = new string[] {Non,
                                                       NewsDefaultName,
                                                       NewsUserName + "1",
                                                       NewsUserName + "2",
                                                       NewsUserName + "3"};
                ComboBoxItemSettingValueDef[3] = new int[] {0, 1, 2, 3, 4};


                //! Set Special Training Notify Alarm Tone Kind
                ComboBoxItemNameDef[4] = new string[] {Non,
                                                       SpecialTrainingDefaultName,
                                                       SpecialTrainingUserName + "1",
                                                       SpecialTrainingUserName + "2",
                                                       SpecialTrainingUserName + "3"};
                ComboBoxItemSettingValueDef[4] = new int[] {0, 1, 2, 3, 4};

                //! Set Normal Training Notify Alarm Tone Kind
                ComboBoxItemNameDef[5] = new string[] {Non,
                                                       NormalTrainingDefaultName,
                                                       NormalTrainingUserName + "1",
                                                       NormalTrainingUserName + "2",
                                                       NormalTrainingUserName + "3"};
                ComboBoxItemSettingValueDef[5] = new int[] {0, 1, 2, 3, 4};

                //! Set Alarm Kind
                ComboBoxItemNameDef[6] = new string[] {Resources.UiWindow_0018,
                                                       Resources.UiWindow_0019,
                                                       Resources.UiWindow_0020 };
                // Alarm kind names come from localized resources.
                ComboBoxItemSettingValueDef[6] = new int[] {0, 1, 2};

                //! Set Alarm Voice Kind
                SpeechSynthesizer spe = new SpeechSynthesizer();
                ReadOnlyCollection<InstalledVoice> installedVoices = spe.GetInstalledVoices();
                System.Collections.Generic.List<string> voiceNames = new System.Collections.Generic.List<string>();

                foreach (InstalledVoice installedVoice in installedVoices)
                {
                    VoiceInfo info = installedVoice.VoiceInfo;
                    voiceNames.Add(info.Name + " " + info.Culture.Name);
                }

                ComboBoxItemNameDef[7] = new string[voiceNames.Count];
                ComboBoxItemSettingValueDef[7] = new int[voiceNames.Count];
                for (int i = 0; i < voiceNames.Count; i++)
                {
                    ComboBoxItemNameDef[7][i] = voiceNames[i];
                    ComboBoxItemSettingValueDef[7][i] = i;
                }

                //! Set Callout Image Notify Alarm Tone Kind
                ComboBoxItemNameDef[8] = new string[] {Non,
                                                       CalloutImageDefaultName,
                                                       CalloutImageUserName + "1",
                                                       CalloutImageUserName + "2",
                                                       CalloutImageUserName + "3"};
                ComboBoxItemSettingValueDef[8] = new int[] {0, 1, 2, 3, 4};

                //! Set Speech Text Kind
                ComboBoxItemNameDef[9] = new string[] {SpeechText,
                                                       SettingsNotifyMeSettingsFile.Value[6],
                                                       SettingsNotifyMeSettingsFile.Value[7],
                                                       SettingsNotifyMeSettingsFile.Value[8]};
                ComboBoxItemSettingValueDef[9] = new int[] {0, 1, 2, 3 };

                //! Set Notify Message Pattern
                ComboBoxItemNameDef[10] = new string[] { SpecialAlarm,
                                                         NormalAlarm,
                                                         ImportantNotice,
                                                         News,
                                                         SpecialTraining,
                                                         NormalTraining };
                ComboBoxItemSettingValueDef[10] = new int[] { 0, 1, 2, 3, 4, 5 };
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Matches baseName plus a dot and any extension, e.g. "no_image.*" finds "no_image.png";
        /// directories match as well. After an error, fileList keeps its previous value.
        /// </summary>
        public static void GetFileName(string dirPath, string baseName, ref string [] fileList)
        {
            try
            {
                fileList = System.IO.Directory.GetFileSystemEntries(dirPath, baseName + ".*");
            }
            catch(System.Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets bm to the first file found for img in path, otherwise to the no_image file there,
        /// or to null when neither exists.
        /// </summary>
        public static void GetNotifyCharacterImage(string path, string img, ref WriteableBitmap bm)
        {
            try
            {
                string[] filelist = null;

                GetFileName(path, img, ref filelist);

                // Still null only when the directory search threw, for example because path does
                // not exist.
                if (filelist == null)
                {
                    bm = null;
                    return;
                }
                else if (filelist.Length > 0)
                {
                    // The whole file is read into memory, so the file itself is not held open; the
                    // WriteableBitmap is built before the stream is closed.
                    System.IO.MemoryStream ms1 = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(filelist[0]));
                    bm = new WriteableBitmap(System.Windows.Media.Imaging.BitmapFrame.Create(ms1));
                    ms1.Close();
                }
                else
                {
                    // If this search throws, filelist keeps the empty array from the first search,
                    // so bm becomes null.
                    GetFileName(path, NoImage, ref filelist);

                    if (filelist.Length > 0)
                    {
                        System.IO.MemoryStream ms1 = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(filelist[0]));
                        bm = new WriteableBitmap(System.Windows.Media.Imaging.BitmapFrame.Create(ms1));
                        ms1.Close();
                    }
                    else
                    {
                        bm = null;
                    }
                }
            }
            catch(Exception ex)
            {
                // A read or decode failure leaves bm as the caller passed it.
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
