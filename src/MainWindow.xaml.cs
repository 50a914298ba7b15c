/*
 * Runs a WPF settings window that restores its controls from two XML settings stores, writes them
 * back, and lets the user preview speech and sound effects. On load it collects the numbered
 * controls into ordered lists, reads the window's own settings file and the NotifyMe settings file
 * (falling back to built-in defaults), applies the culture and localized texts, and then restores
 * each control. Checkbox, combo box and slider changes are written straight to the NotifyMe file,
 * and both files are saved again when the window closes. The `main` field stays null until loading
 * is nearly done, and each change handler returns early while it is null. Previews run on worker
 * threads that marshal back to the UI thread; speech uses `SpeechSynthesizer` and effects use MCI
 * commands sent to one shared alias.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Speech.Synthesis;
using System.Media;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.IO;
using Apl.Log;
using Apl.Settings;
using Apl.Utls;
using Apl.Screen;

namespace SettingsNotifyMe
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// MCI entry point in winmm. Every playback step is a text command on the alias in
        /// `aliasName`, and a return value of 0 means the command succeeded.
        /// </summary>
        [DllImport("winmm.dll")]
        public static extern int mciSendString(string command, StringBuilder buffer, int bufferSize, IntPtr hwndCallback);

        /// <summary>
        /// These four segments are appended in order to the local application data folder to form
        /// `AppFolderPath`. Each starts with a backslash so that plain concatenation works.
        /// </summary>
        public const string AppPathMnf = @"\TANABIKI";
        public const string AppPathSft = @"\NotifyMe";
        public const string AppPathFld = @"\AppFile_Ver100";
        /// <summary>
        /// Ends with a backslash, so a media file name can be appended directly to `AppFolderPath +
        /// AppPathMedia`.
        /// </summary>
        public const string AppPathMedia = @"\MediaFiles\";
        /// <summary>
        /// Timestamp format for the start and end marker lines written to the console.
        /// </summary>
        public const string ExceptLogDateFormat = "yyyy/MM/dd HH:mm:ss";
        public const string ExceptLogExt = "_Except.settings_log";
        /// <summary>
        /// Format of the timestamp prefix in each exception-log file name. The suffix
        /// `ExceptLogExt` follows it.
        /// </summary>
        public const string ExceptLogDate = "yyyyMMdd_HHmmss";
        public const string ExceptLogStart = " start";
        public const string ExceptLogEnd = " end";

        /// <summary>
        /// Control name prefixes. The load loop appends a two-digit number, so index 0 looks up
        /// "button01", "checkBox01", "comboBox01" and "slider01".
        /// </summary>
        public const string ButtonName = "button";
        public const string CheckBoxName = "checkBox";
        public const string ComboBoxName = "comboBox";
        public const string SliderName = "slider";

        public const string Explorer = "explorer.exe";
        /// <summary>
        /// Both file names start with a backslash and are appended directly to `AppFolderPath`.
        /// </summary>
        public const string SettingsNotifyMeSettingsFileName = @"\SettingsNotifyMe.xml";
        public const string NotifyMeSettingsFileName = @"\NotifyMe.xml";

        public const string ResourcesPath = "Resources/";
        /// <summary>
        /// Culture names. They also appear as " en-US"-style suffixes that Button_Click strips from
        /// a stored voice name before selecting that voice.
        /// </summary>
        public const string US = "en-US";
        public const string ES = "es-ES";
        public const string JP = "ja-JP";
        /// <summary>
        /// ON/OFF are the checkbox values written into the NotifyMe file.
        /// </summary>
        public const string Off = "OFF";
        public const string On = "ON";
        /// <summary>
        /// Marker value meaning "no voice" or "no effect". Both playback methods skip their work
        /// when they receive it.
        /// </summary>
        public const string Non = "non";
        public const string Caption = "SinglePlay";
        /// <summary>
        /// MCI alias shared by every open, play, status, stop and close command. Because it is
        /// shared, a second open fails while a file is still open under it.
        /// </summary>
        public string aliasName = "MediaFile";

        /// <summary>
        /// Default media item names. They fill NotifyMe slots 14 to 19 and 22 when that file has no
        /// data yet.
        /// </summary>
        public const string SpecialAlarmDefaultName = "special_alarm_default";
        public const string NormalAlarmDefaultName = "normal_alarm_default";
        public const string ImportantNoticeDefaultName = "important_notice_default";
        public const string NewsDefaultName = "general_information_default";
        public const string SpecialTrainingDefaultName = "training_1_default";
        public const string NormalTrainingDefaultName = "training_2_default";
        public const string CalloutImageDefaultName = "callout_image_default";
        /// <summary>
        /// Default voice name, stored in NotifyMe slot 21.
        /// </summary>
        public const string MicrosoftHelena = "Microsoft Helena Desktop es-ES";
        /// <summary>
        /// Substring that marks a combo item as user-replaceable. comboBox_Drop only overwrites
        /// media for selected items that contain it.
        /// </summary>
        public const string UserName = "user";

        /// <summary>
        /// Allowed drop extensions. They are compared against the lowercased extension of the
        /// dropped file.
        /// </summary>
        public const string ExtWav = ".wav";
        public const string ExtJpg = ".jpg";
        public const string ExtPng = ".png";

        public const string NoImage = "no_image";
        public const string SpeechText = "Check one two";

        /// <summary>
        /// Passed to ExceptLog.StartExceptLogCollect together with the log path.
        /// </summary>
        public const int SaveExceptLogFileNum = 6;
        /// <summary>
        /// Upper bound of the name search in mainWindow_Loaded. Suffixes 01 to 20 are tried for
        /// each control kind.
        /// </summary>
        public const int ControlNumMax = 20;
        /// <summary>
        /// Must match the 12 tokens in default slot 1 and the 12 NotifyMe slots 2 to 13.
        /// </summary>
        public const int CheckBoxNum = 12;
        /// <summary>
        /// Must match the 11 tokens in default slot 2. Only the first nine boxes (ComboBoxNum - 2)
        /// are written to the NotifyMe file.
        /// </summary>
        public const int ComboBoxNum = 11;
        public const int SliderNum = 3;

        /// <summary>
        /// Ticks every 100 ms from the end of loading until the window closes.
        /// </summary>
        public DispatcherTimer dispatcherTimer = null;
        /// <summary>
        /// Replaced by a new synthesizer on each speech preview. The first two sliders adjust the
        /// current one live when it is not null.
        /// </summary>
        public SpeechSynthesizer syn = null;
        public string Localize = null;
        public string WindowName = null;
        public string ProgramFilesPath = null;
        /// <summary>
        /// Stays null until mainWindow_Loaded has restored every control. The change handlers
        /// return at once while it is null, so restoring values does not trigger premature writes.
        /// </summary>
        public MainWindow main = null;
        public string AppFolderPath = null;
        public XmlSettings SettingsNotifyMeSettingsFile = null;
        public XmlSettings NotifyMeSettingsFile = null;

        /// <summary>
        /// Default layout of the window's own file: [0] culture, [1] 12 space-separated checkbox
        /// flags, [2] 11 space-separated combo indices, [3..5] slider values, and from [6] the
        /// editable texts for comboBox10 items starting at item 1. Copied in only when slot 0 of
        /// the loaded file is empty.
        /// </summary>
        public string[] SettingsNotifyMeSettingsFileInitValDef = new string[]
        {
            US, "1 1 1 1 1 1 1 1 1 1 1 1", "1 1 1 1 1 1 0 0 1 0 0", "50", "0", "50", "user1", "user2", "user3", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
        };
        /// <summary>
        /// Default layout of the NotifyMe file: [0] culture, [2..13] ON/OFF per checkbox, [14..19]
        /// sound item names, [20] a 1-based index from ComboBox[6], [21] voice name, [22] callout
        /// image name, [23..25] slider values.
        /// </summary>
        public string[] NotifyMeSettingsFileInitValDef = new string[]
        {
            US, "60001", On, On, On, On, On, On, On, On, On, On, On, On, SpecialAlarmDefaultName, NormalAlarmDefaultName, ImportantNoticeDefaultName, NewsDefaultName, SpecialTrainingDefaultName, NormalTrainingDefaultName, "1", MicrosoftHelena, CalloutImageDefaultName, "50", "0", "50", "", "", "", ""
        };

        /// <summary>
        /// Filled in numeric-suffix order during loading. Code everywhere addresses controls by
        /// fixed positions in these lists, so the positions must stay aligned with the control
        /// names.
        /// </summary>
        public List<Button> Button = new List<Button>();
        public List<CheckBox> CheckBox = new List<CheckBox>();
        public List<ComboBox> ComboBox = new List<ComboBox>();
        public List<Slider> Slider = new List<Slider>();

        /// <summary>
        /// Item names and setting values for each combo box, filled by Utls.SetComboBoxDef from the
        /// window's settings file and passed to the combo fill routine.
        /// </summary>
        public string[][] ComboBoxItemNameDef = new string[ComboBoxNum][];
        public int[][] ComboBoxItemSettingValueDef = new int[ComboBoxNum][];

        /// <summary>
        /// Signature of the routine that fills a combo box from names and values and then selects
        /// an item.
        /// </summary>
        private delegate void Function(ComboBox combo, string[] name, int[] value, int idx);

        /// <summary>
        /// Holds exactly one entry. It is called as function[0] both to restore the combos on load
        /// and to refill comboBox10 after a text edit.
        /// </summary>
        private Function[] function = new Function[]
        {
            new Function(ComboBoxProperty.SetComboBox)
        };

        public MainWindow()
        {
            try
            {
                // Any failure here is only written to the console, and the window is still
                // constructed.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Loading runs in a fixed order: collect the controls, prepare the folder and log, read
        /// both files, apply culture and texts, restore the controls, then set `main` and start the
        /// timer. Any exception stops the remaining steps and is logged to the console.
        /// </summary>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int loop = 0; loop < ControlNumMax; loop++)
                {
                    // A name that does not exist gives null and is skipped, which would shift the
                    // positions of all later controls in the list.
                    Button button = (Button)this.FindName(ButtonName + (loop + 1).ToString("D2"));
                    if (button != null)
                    {
                        Button.Add(button);
                    }
                    CheckBox checkBox = (CheckBox)this.FindName(CheckBoxName + (loop + 1).ToString("D2"));
                    if (checkBox != null)
                    {
                        CheckBox.Add(checkBox);
                    }
                    ComboBox comboBox = (ComboBox)this.FindName(ComboBoxName + (loop + 1).ToString("D2"));
                    if (comboBox != null)
                    {
                        ComboBox.Add(comboBox);
                    }
                    Slider slider = (Slider)this.FindName(SliderName + (loop + 1).ToString("D2"));
                    if (slider != null)
                    {
                        Slider.Add(slider);
                    }
                }

                // Creates the folder chain under local application data if it is missing, so the
                // settings, media and log paths below all resolve.
                AppFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + AppPathMnf + AppPathSft + AppPathFld;
                if (!Directory.Exists(AppFolderPath))
                {
                    Directory.CreateDirectory(AppFolderPath);
                }

                DateTime basetime = DateTime.Now;
                // Builds the log file name from the load time in `ExceptLogDate` format followed
                // by `ExceptLogExt`, inside the application folder.
                ExceptLog.StartExceptLogCollect(AppFolderPath + @"\" + basetime.ToString(ExceptLogDate) + ExceptLogExt, SaveExceptLogFileNum);
                Console.WriteLine(basetime.ToString(ExceptLogDateFormat) + ExceptLogStart);

                SettingsNotifyMeSettingsFile = new XmlSettings();
                SettingsNotifyMeSettingsFile.ReadXmlSettingFile(AppFolderPath + SettingsNotifyMeSettingsFileName, ref SettingsNotifyMeSettingsFile);
                // An empty culture slot is taken to mean there are no saved settings. In that case
                // every default value is copied over slot by slot.
                if (String.IsNullOrEmpty(SettingsNotifyMeSettingsFile.Value[0]))
                {
                    for (int loop = 0; loop < SettingsNotifyMeSettingsFileInitValDef.Length; loop++)
                    {
                        SettingsNotifyMeSettingsFile.Value[loop] = SettingsNotifyMeSettingsFileInitValDef[loop];
                    }
                }

                NotifyMeSettingsFile = new XmlSettings();
                NotifyMeSettingsFile.ReadXmlSettingFile(AppFolderPath + NotifyMeSettingsFileName, ref NotifyMeSettingsFile);
                if (String.IsNullOrEmpty(NotifyMeSettingsFile.Value[0]))
                {
                    for (int loop = 0; loop < NotifyMeSettingsFileInitValDef.Length; loop++)
                    {
                        NotifyMeSettingsFile.Value[loop] = NotifyMeSettingsFileInitValDef[loop];
                    }
                }

                // The culture is applied before SetLocalize so that the resource strings resolve
                // in that language.
                Localize = SettingsNotifyMeSettingsFile.Value[0];
                if (!String.IsNullOrEmpty(Localize))
                    SetCurrentCulture(Localize);
                SetLocalize();

                // Each token maps to the checkbox at the same position, and any token other than
                // "0" means checked. For example "1 0 1" gives checked, unchecked, checked. A list
                // with more tokens than checkboxes throws here, and the catch ends the rest of the
                // load.
                string[] CheckBoxStateArr = SettingsNotifyMeSettingsFile.Value[1].Split(' ');
                for (int loop = 0; loop < CheckBoxStateArr.Length; loop++)
                {
                    CheckBox[loop].IsChecked = (CheckBoxStateArr[loop] == "0") ? false : true;
                }
                Utls.SetComboBoxDef(ref ComboBoxItemNameDef, ref ComboBoxItemSettingValueDef, SettingsNotifyMeSettingsFile);
                string[] ComboBoxItemValueArr = SettingsNotifyMeSettingsFile.Value[2].Split(' ');
                // Each non-empty token is parsed as an integer and passed to the fill routine
                // along with that box's name and value tables. An empty token leaves that combo
                // unfilled.
                for (int loop = 0; loop < ComboBoxNum; loop++)
                {
                    if (!String.IsNullOrEmpty(ComboBoxItemValueArr[loop]))
                        function[0](ComboBox[loop], ComboBoxItemNameDef[loop], ComboBoxItemSettingValueDef[loop], int.Parse(ComboBoxItemValueArr[loop]));
                }
                // Sliders 1 to 3 take their values from slots 3 to 5 and are parsed in the current
                // culture, which is the same culture used when these values are written.
                for (int loop = 0; loop < SliderNum; loop++)
                {
                    Slider[loop].Value = double.Parse(SettingsNotifyMeSettingsFile.Value[3+loop]);
                }

                int comboBoxSelectedIndex = 0;
                // ComboBox[8] (comboBox09) names the callout image. Its picture is loaded from the
                // media folder and shown in image_callout.
                string calloutImageComboName = ComboBoxProperty.GetComboBoxItem(ComboBox[8], ref comboBoxSelectedIndex);
                WriteableBitmap bitmap = null;
                Utls.GetNotifyCharacterImage(AppFolderPath + AppPathMedia, calloutImageComboName, ref bitmap);
                image_callout.Source = bitmap;

                ProgramFilesPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);

                // From this point on, the change handlers no longer return early.
                main = Window.GetWindow(this) as MainWindow;

                // Selects the voice combo entry whose name equals the voice stored in NotifyMe
                // slot 21. If nothing matches, the selection is left as it is.
                for (int loop = 0; loop < ComboBox[7].Items.Count; loop++)
                {
                    if (NotifyMeSettingsFile.Value[21] == ComboBoxItemNameDef[7][loop])
                    {
                        ComboBox[7].SelectedIndex = loop;
                        break;
                    }
                }

                dispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);
                // The TimeSpan constructor takes 100-ns ticks, so 1,000,000 ticks is 0.1 s.
                dispatcherTimer.Interval = new TimeSpan(1000000);
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void SetCurrentCulture(string culname)
        {
            try
            {
                // An unknown culture name throws, and the catch leaves both cultures unchanged.
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culname);
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culname);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void SetLocalize()
        {
            try
            {
                // Some resource strings are used twice. The two label pairs share texts 0034 and
                // 0035, and checkboxes 7 to 12 repeat the texts of 1 to 6.
                label01.Content = Properties.Resources.UiWindow_0001;
                label02.Content = Properties.Resources.UiWindow_0014;
                label03.Content = Properties.Resources.UiWindow_0015;
                label04.Content = Properties.Resources.UiWindow_0016;
                label07.Content = Properties.Resources.UiWindow_0034;
                label08.Content = Properties.Resources.UiWindow_0035;
                label09.Content = Properties.Resources.UiWindow_0034;
                label10.Content = Properties.Resources.UiWindow_0035;
                button01.Content = Properties.Resources.UiWindow_0002;
                groupBox01.Header = Properties.Resources.UiWindow_0003;
                groupBox02.Header = Properties.Resources.UiWindow_0009;
                groupBox03.Header = Properties.Resources.UiWindow_0010;
                groupBox04.Header = Properties.Resources.UiWindow_0011;
                groupBox05.Header = Properties.Resources.UiWindow_0012;
                groupBox06.Header = Properties.Resources.UiWindow_0013;
                groupBox07.Header = Properties.Resources.UiWindow_0017;
                checkBox01.Content = Properties.Resources.UiWindow_0004;
                checkBox02.Content = Properties.Resources.UiWindow_0005;
                checkBox03.Content = Properties.Resources.UiWindow_0006;
                checkBox04.Content = Properties.Resources.UiWindow_0007;
                checkBox05.Content = Properties.Resources.UiWindow_0008;
                checkBox06.Content = Properties.Resources.UiWindow_0030;
                checkBox07.Content = Properties.Resources.UiWindow_0004;
                checkBox08.Content = Properties.Resources.UiWindow_0005;
                checkBox09.Content = Properties.Resources.UiWindow_0006;
                checkBox10.Content = Properties.Resources.UiWindow_0007;
                checkBox11.Content = Properties.Resources.UiWindow_0008;
                checkBox12.Content = Properties.Resources.UiWindow_0030;
                comboBox01.ToolTip = Properties.Resources.UiWindow_0022;
                comboBox02.ToolTip = Properties.Resources.UiWindow_0022;
                comboBox03.ToolTip = Properties.Resources.UiWindow_0022;
                comboBox04.ToolTip = Properties.Resources.UiWindow_0022;
                comboBox05.ToolTip = Properties.Resources.UiWindow_0022;
                comboBox06.ToolTip = Properties.Resources.UiWindow_0022;
                comboBox09.ToolTip = Properties.Resources.UiWindow_0023;
                comboBox10.ToolTip = Properties.Resources.UiWindow_0024;
                // Used later as the caption for message boxes and the input box.
                WindowName = Properties.Resources.UiWindow_0001;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void mainWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                // The timer stops first. Both writes read the control lists, so they must run
                // before the lists are cleared.
                dispatcherTimer.Stop();
                WriteSettingsNotifyMeSettingsFile();
                WriteNotifyMeSettingsFile();
                Button.Clear();
                CheckBox.Clear();
                ComboBox.Clear();
                Slider.Clear();
                Console.WriteLine(DateTime.Now.ToString(ExceptLogDateFormat) + ExceptLogEnd);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Serializes the checkboxes, combo indices and sliders into slots 0 to 5 and saves the
        /// file.
        /// </summary>
        private void WriteSettingsNotifyMeSettingsFile()
        {
            try
            {
                SettingsNotifyMeSettingsFile.Value[0] = Localize;
                // Only an explicit false is stored as "0". A null (indeterminate) state is saved
                // as "1".
                string CheckBoxState = (CheckBox[0].IsChecked == false) ? "0" : "1";
                for (int loop = 1; loop < CheckBoxNum; loop++)
                {
                    CheckBoxState += " " + ((CheckBox[loop].IsChecked == false) ? "0" : "1");
                }
                SettingsNotifyMeSettingsFile.Value[1] = CheckBoxState;
                // Raw selected indices are joined with spaces. A box with no selection writes
                // "-1".
                string ComboBoxState = ComboBox[0].SelectedIndex.ToString();
                for (int loop = 1; loop < ComboBoxNum; loop++)
                {
                    ComboBoxState += " " + ComboBox[loop].SelectedIndex.ToString();
                }
                SettingsNotifyMeSettingsFile.Value[2] = ComboBoxState;
                for (int loop = 0; loop < SliderNum; loop++)
                {
                    SettingsNotifyMeSettingsFile.Value[3 + loop] = Slider[loop].Value.ToString();
                }
                SettingsNotifyMeSettingsFile.WriteSettingFile(AppFolderPath + SettingsNotifyMeSettingsFileName, SettingsNotifyMeSettingsFile);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Maps the UI state onto the NotifyMe slot layout and saves the whole file. The checkbox,
        /// combo and slider handlers call it on every change.
        /// </summary>
        private void WriteNotifyMeSettingsFile()
        {
            try
            {
                NotifyMeSettingsFile.Value[0] = Localize;
                for (int loop = 0; loop < CheckBoxNum; loop++)
                {
                    // Checkbox n goes to slot 2 + n. For example, checkBox01 goes to slot 2 and
                    // checkBox12 goes to slot 13.
                    NotifyMeSettingsFile.Value[2 + loop] = (CheckBox[loop].IsChecked == false) ? Off : On;
                }
                // Only ComboBox[0..8] are written, to slots 14 to 22. The last two boxes,
                // comboBox10 and comboBox11, only drive the previews.
                for (int loop = 0; loop < ComboBoxNum - 2; loop++)
                {
                    int selectedIndex = 0;
                    string comboBoxItem = ComboBoxProperty.GetComboBoxItem(ComboBox[loop], ref selectedIndex);
                    // ComboBox[6] is stored as a 1-based index in slot 20, so a selected index of
                    // 0 becomes "1". Every other box stores the text of its selected item.
                    if (loop == 6)
                    {
                        NotifyMeSettingsFile.Value[14 + loop] = (selectedIndex + 1).ToString();
                    }
                    else
                    {
                        NotifyMeSettingsFile.Value[14 + loop] = comboBoxItem;
                    }
                }
                for (int loop = 0; loop < SliderNum; loop++)
                {
                    // Sliders 1 to 3 go to slots 23 to 25.
                    NotifyMeSettingsFile.Value[23 + loop] = Slider[loop].Value.ToString();
                }

                NotifyMeSettingsFile.WriteSettingFile(AppFolderPath + NotifyMeSettingsFileName, NotifyMeSettingsFile);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button obj = sender as Button;
                int idx = 0;
                // Each button's Tag holds its action number. Buttons with no Tag or a non-numeric
                // Tag do nothing.
                if(obj != null && obj.Tag != null && int.TryParse(obj.Tag.ToString(), out idx))
                {
                    switch (idx)
                    {
                        case 1:
                            // Opens the application folder in Explorer.
                            Process.Start(Explorer, AppFolderPath);
                            break;
                        case 2:
                            string voice = Non;
                            // Removes the culture suffix from the stored voice name. For example,
                            // "Microsoft Helena Desktop es-ES" becomes "Microsoft Helena Desktop",
                            // which is the name passed to SelectVoice.
                            if (!String.IsNullOrEmpty(NotifyMeSettingsFile.Value[21]))
                            {
                                voice = NotifyMeSettingsFile.Value[21].Replace(" " + US, "");
                                voice = voice.Replace(" " + ES, "");
                                voice = voice.Replace(" " + JP, "");
                            }
                            int comboBoxSelectedIndex = 0;
                            // The text to speak is the item currently selected in comboBox10.
                            string text = ComboBoxProperty.GetComboBoxItem(ComboBox[9], ref comboBoxSelectedIndex);
                            object[] arg = new object[3] { Caption, voice, text };
                            // A background thread starts the preview and then marshals to the UI
                            // thread. Being a background thread, it does not keep the process
                            // alive.
                            Thread speechThread = new Thread(this.PlaySpeechSoundThread);
                            speechThread.IsBackground = true;
                            speechThread.Start(arg);
                            break;
                        case 3:
                            comboBoxSelectedIndex = 0;
                            // ComboBox[10]'s selected index picks which combo's item is previewed.
                            // For example, index 2 plays the item selected in ComboBox[2]. An
                            // index with no matching box throws, and the catch ends the click.
                            string effect = ComboBoxProperty.GetComboBoxItem(ComboBox[ComboBox[10].SelectedIndex], ref comboBoxSelectedIndex);
                            object[] arg2 = new object[2] { Caption, effect };
                            Thread effectThread = new Thread(this.PlayEffectSoundThread);
                            effectThread.IsBackground = true;
                            effectThread.Start(arg2);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        delegate void Delegate_PlayEffectSound(string effect);
        /// <summary>
        /// Unpacks slot 1 of the argument array (the effect name) and runs PlayEffectSound on the
        /// UI thread. Because PlayEffectSound is async void, the Invoke returns at its first await.
        /// </summary>
        private void PlayEffectSoundThread(object args)
        {
            try
            {
                var arg = (object[])args;
                Delegate_PlayEffectSound playEffectSound = new Delegate_PlayEffectSound(PlayEffectSound);
                this.Dispatcher.Invoke(playEffectSound, arg[1].ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        delegate void Delegate_RefreshNotifyMeSettingsFile();
        /// <summary>
        /// Rewrites the NotifyMe file through WriteNotifyMeSettingsFile and logs any failure to the
        /// console.
        /// </summary>
        private void RefreshNotifyMeSettingsFile()
        {
            try
            {
                WriteNotifyMeSettingsFile();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Plays the first media file whose name matches `effect`, using MCI on the shared alias.
        /// It polls until playback ends, then closes the alias so that a later preview can open it
        /// again.
        /// </summary>
        private async void PlayEffectSound(string effect)
        {
            try
            {
                if (effect != Non)
                {
                    string[] fileArr = null;
                    // Collects the matching files from the media folder. When none are found, the
                    // system beep plays instead.
                    Utls.GetFileName(AppFolderPath + AppPathMedia, effect, ref fileArr);
                    if (fileArr.Length > 0)
                    {
                        string cmd = "open \"" + fileArr[0] + "\" type mpegvideo alias " + aliasName;
                        // The open fails while an earlier preview still holds the alias, and the
                        // method then returns without playing.
                        if (mciSendString(cmd, null, 0, IntPtr.Zero) != 0)
                        {
                            // すでにファイルがオープンしている場合は終了
                            return;
                        }
                        // The slider value is multiplied by 10. For example, a slider value of 50
                        // sends "volume to 500".
                        cmd = "setaudio " + aliasName + " volume to " + (Slider[2].Value * 10).ToString();
                        mciSendString(cmd, null, 0, IntPtr.Zero);
                        cmd = "play " + aliasName;
                        mciSendString(cmd, null, 0, IntPtr.Zero);
                        cmd = "status " + aliasName + " mode";
                        StringBuilder sb = new StringBuilder(256);
                        // Asks MCI for the mode every 100 ms and stops waiting once the reply is
                        // anything other than "playing". The await yields between checks, so the
                        // UI stays responsive during playback.
                        while (true)
                        {
                            mciSendString(cmd, sb, sb.Capacity, IntPtr.Zero);
                            if (sb.ToString() != "playing")
                            {
                                break;
                            }
                            await System.Threading.Tasks.Task.Delay(100);
                        }
                        // Stop and close release the alias. Without them, every later open on the
                        // alias fails.
                        cmd = "stop " + aliasName;
                        mciSendString(cmd, null, 0, IntPtr.Zero);
                        cmd = "close " + aliasName;
                        mciSendString(cmd, null, 0, IntPtr.Zero);
                    }
                    else
                    {
                        SystemSounds.Beep.Play();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        delegate void Delegate_PlaySpeechSound(string voice, string text);
        /// <summary>
        /// Unpacks the voice (slot 1) and text (slot 2) and runs PlaySpeechSound synchronously on
        /// the UI thread.
        /// </summary>
        private void PlaySpeechSoundThread(object args)
        {
            try
            {
                var arg = (object[])args;
                Delegate_PlaySpeechSound playSpeechSound = new Delegate_PlaySpeechSound(PlaySpeechSound);
                this.Dispatcher.Invoke(playSpeechSound, arg[1].ToString(), arg[2].ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void PlaySpeechSound(string voice, string text)
        {
            try
            {
                // A new synthesizer is created on each call, and the field then refers to the
                // newest one for the slider handlers.
                syn = new SpeechSynthesizer();
                // Slider 1 is cast to the synthesizer volume (0 to 100) and slider 2 to its rate
                // (-10 to 10). Fractional parts are dropped.
                syn.Volume = (int)Slider[0].Value;
                syn.Rate = (int)Slider[1].Value;
                // Nothing is spoken when there is no voice or no text. A voice name that is not
                // installed makes SelectVoice throw, which the catch logs.
                if (voice != Non && !String.IsNullOrEmpty(text))
                {
                    syn.SelectVoice(voice);
                    // SpeakAsync returns at once while speech continues in the background.
                    syn.SpeakAsync(text);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (main == null)
                    return;

                CheckBox obj = sender as CheckBox;
                int idx = 0;
                // The Tag is only checked for being numeric. Any tagged checkbox change rewrites
                // the whole NotifyMe file.
                if (obj != null && obj.Tag != null && int.TryParse(obj.Tag.ToString(), out idx))
                {
                    WriteNotifyMeSettingsFile();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (main == null)
                    return;

                CheckBox obj = sender as CheckBox;
                int idx = 0;
                // Same rule as checkBox_Checked, so checking and unchecking both save the current
                // state.
                if (obj != null && obj.Tag != null && int.TryParse(obj.Tag.ToString(), out idx))
                {
                    WriteNotifyMeSettingsFile();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (main == null)
                    return;

                ComboBox obj = sender as ComboBox;
                int idx = 0;
                if (obj != null && obj.Tag != null && int.TryParse(obj.Tag.ToString(), out idx))
                {
                    // The Tag is the box's 1-based number, so ComboBox[idx - 1] is the sender.
                    switch (idx)
                    {
                        // comboBox09 chooses the callout image. The preview is reloaded before the
                        // file is written.
                        case 9:
                            int comboBoxSelectedIndex = 0;
                            string calloutImage = ComboBoxProperty.GetComboBoxItem(ComboBox[idx - 1], ref comboBoxSelectedIndex);
                            WriteableBitmap bitmap = null;
                            Utls.GetNotifyCharacterImage(AppFolderPath + AppPathMedia, calloutImage, ref bitmap);
                            image_callout.Source = bitmap;
                            break;
                        // comboBox10 and comboBox11 are not stored in the NotifyMe file, so they
                        // return without writing.
                        case 10:
                        case 11:
                            return;
                        default:
                            break;
                    }
                    WriteNotifyMeSettingsFile();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void comboBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (main == null)
                    return;

                // Offers a copy effect only when the drag carries files. Marking the event handled
                // keeps this effect in place.
                if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Replaces the media file behind the selected user item with a single dropped file. Sound
        /// boxes 1 to 6 accept .wav, box 9 accepts .jpg or .png, and drops on any other box are
        /// ignored.
        /// </summary>
        private void comboBox_Drop(object sender, DragEventArgs e)
        {
            try
            {
                if (main == null)
                    return;

                ComboBox obj = sender as ComboBox;
                int idx = 0;
                if (obj != null && obj.Tag != null && int.TryParse(obj.Tag.ToString(), out idx))
                {
                    string[] fileName;
                    fileName = e.Data.GetData(DataFormats.FileDrop) as string[];
                    // Drops with zero files or more than one file are ignored.
                    if (fileName != null && fileName.Length == 1)
                    {
                        string fileExtension = Path.GetExtension(fileName[0]);

                        switch (idx)
                        {
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                                // The extension is lowercased only for this check. The copied file
                                // keeps its original casing.
                                if(fileExtension.ToLower() != ExtWav)
                                {
                                    MessageBox.Show(Properties.Resources.UiWindow_0027, WindowName, MessageBoxButton.OK, MessageBoxImage.Warning);
                                    return;
                                }
                                break;
                            case 9:
                                if (fileExtension.ToLower() != ExtJpg && fileExtension.ToLower() != ExtPng)
                                {
                                    MessageBox.Show(Properties.Resources.UiWindow_0028, WindowName, MessageBoxButton.OK, MessageBoxImage.Warning);
                                    return;
                                }
                                break;
                            default:
                                return;
                        }

                        int comboBoxSelectedIndex = 0;
                        string selectedItem = ComboBoxProperty.GetComboBoxItem(ComboBox[idx - 1], ref comboBoxSelectedIndex);
                        // Only items containing "user" can be replaced. Drops onto any other item
                        // show a warning instead.
                        if (selectedItem.IndexOf(UserName) >= 0)
                        {
                            // Removes every existing file with this item name under the media
                            // folder, whatever its extension. This keeps a new .png from sitting
                            // beside an old .jpg. Read-only files are reset to normal first so
                            // that Delete succeeds on them.
                            string[] delFileArr = Directory.GetFiles(AppFolderPath + AppPathMedia, selectedItem + ".*", SearchOption.AllDirectories);

                            foreach (string delFile in delFileArr)
                            {
                                FileInfo delFileInfo = new FileInfo(delFile);
                                if ((delFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                {
                                    delFileInfo.Attributes = FileAttributes.Normal;
                                }
                                delFileInfo.Delete();
                            }

                            // Copies the file as item name plus the dropped extension, overwriting
                            // any existing file. For example, item "user1" with "bell.wav" becomes
                            // "user1.wav".
                            File.Copy(fileName[0], AppFolderPath + AppPathMedia + selectedItem + fileExtension, true);
                            // After an image is replaced, the callout preview is reloaded so it
                            // shows the new picture.
                            if (idx == 9)
                            {
                                comboBoxSelectedIndex = 0;
                                string calloutImage = ComboBoxProperty.GetComboBoxItem(ComboBox[idx - 1], ref comboBoxSelectedIndex);
                                WriteableBitmap bitmap = null;
                                Utls.GetNotifyCharacterImage(AppFolderPath + AppPathMedia, calloutImage, ref bitmap);
                                image_callout.Source = bitmap;
                            }
                            MessageBox.Show(selectedItem + fileExtension + " " + Properties.Resources.UiWindow_0026, WindowName, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            MessageBox.Show(Properties.Resources.UiWindow_0029, WindowName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void comboBox10_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (main == null)
                    return;
                int comboBoxSelectedIndex = 0;
                string speechText = ComboBoxProperty.GetComboBoxItem(ComboBox[9], ref comboBoxSelectedIndex);
                // Only items from index 1 onward can be edited. Index 0 and an empty selection are
                // left alone.
                if (comboBoxSelectedIndex >= 1 && comboBoxSelectedIndex < ComboBox[9].Items.Count)
                {
                    // Opens an input box prefilled with the current text. Cancelling returns an
                    // empty string, which leaves everything unchanged.
                    string name = Microsoft.VisualBasic.Interaction.InputBox(Properties.Resources.UiWindow_0025, WindowName, speechText, -1, -1);
                    if(!String.IsNullOrEmpty(name))
                    {
                        // Item n maps to settings slot 6 + (n - 1). For example, item 1 maps to
                        // slot 6 and item 3 to slot 8. The name table is updated and comboBox10 is
                        // refilled with item n still selected.
                        SettingsNotifyMeSettingsFile.Value[6 + (comboBoxSelectedIndex - 1)] = name;
                        ComboBoxItemNameDef[9][comboBoxSelectedIndex] = SettingsNotifyMeSettingsFile.Value[6 + (comboBoxSelectedIndex - 1)];
                        function[0](ComboBox[9], ComboBoxItemNameDef[9], ComboBoxItemSettingValueDef[9], comboBoxSelectedIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void slider01_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (main == null)
                    return;
                // The file is written before the null check, so the value is saved even before any
                // speech preview has created a synthesizer.
                WriteNotifyMeSettingsFile();
                if (syn == null)
                    return;
                syn.Volume = (int)Slider[0].Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void slider02_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (main == null)
                    return;
                WriteNotifyMeSettingsFile();
                if (syn == null)
                    return;
                // Slider 2 sets the live speech rate of the newest synthesizer.
                syn.Rate = (int)Slider[1].Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void slider03_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (main == null)
                    return;

                // Sends the new volume (slider value × 10) to the MCI alias so that a playing
                // preview changes volume at once. When nothing is open under the alias, MCI
                // returns an error code, which is not checked.
                mciSendString("setaudio " + aliasName + " volume to " + (Slider[2].Value * 10).ToString(), null, 0, IntPtr.Zero);
                WriteNotifyMeSettingsFile();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
