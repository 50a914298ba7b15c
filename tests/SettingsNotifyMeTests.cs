/*
 * xUnit tests for settings persistence, exception-log rotation, media file lookup and the compiled
 * resource names of the settings assembly. Classes that touch the disk derive from TempFolder, so
 * each test gets its own empty directory under the system temp path, which is deleted afterwards.
 * The log test replaces Console.Out, so it must restore the original writer before disposing of
 * the log writer.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using Apl.Log;
using Apl.Settings;
using Xunit;

namespace SettingsNotifyMe.Tests
{
    /// <summary>
    /// xUnit builds a new class instance for each test and calls Dispose after it, so every test
    /// starts in an empty folder.
    /// </summary>
    public abstract class TempFolder : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format keeps concurrent runs from sharing a folder.
        /// </summary>
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "SettingsNotifyMe.Tests." + Guid.NewGuid().ToString("N"));

        protected TempFolder()
        {
            Directory.CreateDirectory(Dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes every file the test created.
            Directory.Delete(Dir, true);
        }
    }

    public class StartTests
    {
        [Fact]
        public void PagesAreCompiledAtTheRootWhereStartupUriLeads()
        {
            var assembly = typeof(XmlSettings).Assembly;
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("SettingsNotifyMe.g.resources")))
            {
                // Each key is a resource path, so a bare name means the page has no folder prefix.
                var names = reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToList();
                Assert.Contains("app.baml", names);
                Assert.Contains("mainwindow.baml", names);
            }
        }
    }

    public class XmlSettingsTests : TempFolder
    {
        [Fact]
        public void WrittenSettingsAreReadBack()
        {
            string file = Path.Combine(Dir, "NotifyMe.xml");
            var written = new XmlSettings();
            written.Value[0] = "en-US";
            // Non-ASCII text checks that the encoding survives the round trip.
            written.Value[6] = "お知らせです";
            written.Value[21] = "Microsoft Helena Desktop es-ES";
            written.WriteSettingFile(file, written);

            var read = new XmlSettings();
            Assert.True(read.ReadXmlSettingFile(file, ref read));
            // Comparing the whole array shows that unset entries also come back equal.
            Assert.Equal(written.Value, read.Value);
        }

        [Fact]
        public void MissingOrBrokenFileIsNotRead()
        {
            var settings = new XmlSettings();
            Assert.False(settings.ReadXmlSettingFile(Path.Combine(Dir, "missing.xml"), ref settings));
            // A failed read leaves the first entry empty.
            Assert.True(String.IsNullOrEmpty(settings.Value[0]));

            string broken = Path.Combine(Dir, "broken.xml");
            // The unclosed elements make this file malformed XML.
            File.WriteAllText(broken, "<NotSettings><Value>");
            Assert.False(settings.ReadXmlSettingFile(broken, ref settings));
        }
    }

    public class ExceptLogTests : TempFolder
    {
        [Fact]
        public void SurplusOldLogsAreDeletedAndConsoleWritesToTheNewLog()
        {
            for (int i = 0; i < 5; i++)
            {
                // This writes 20260100 to 20260104, each with the same suffix as the new log.
                File.WriteAllText(Path.Combine(Dir, "2026010" + i + "_000000_Except.settings_log"), "old");
            }
            string log = Path.Combine(Dir, "20261210_000000_Except.settings_log");
            TextWriter original = Console.Out;
            // After this call Console.Out points at the new log.
            ExceptLog.StartExceptLogCollect(log, 2);
            Console.WriteLine("logged line");
            // The writer is captured before the original is restored, so disposing of it flushes
            // the line to disk for the read below.
            TextWriter logWriter = Console.Out;
            Console.SetOut(original);
            logWriter.Dispose();

            // With 2 passed, the test expects three files in all, the new log included.
            Assert.Equal(3, Directory.GetFiles(Dir).Length);
            Assert.Contains("logged line", File.ReadAllText(log));
        }
    }

    public class GetFileNameTests : TempFolder
    {
        [Fact]
        public void MediaFileIsFoundByBaseNameWhateverItsExtension()
        {
            File.WriteAllText(Path.Combine(Dir, "special_alarm_user1.wav"), "");
            File.WriteAllText(Path.Combine(Dir, "special_alarm_user2.wav"), "");
            File.WriteAllText(Path.Combine(Dir, "callout_image_user1.png"), "");

            string[] tones = null;
            // special_alarm_user2.wav shares the prefix but must not match.
            Apl.Utls.Utls.GetFileName(Dir, "special_alarm_user1", ref tones);
            Assert.Equal(new[] { Path.Combine(Dir, "special_alarm_user1.wav") }, tones);

            string[] images = null;
            Apl.Utls.Utls.GetFileName(Dir, "callout_image_user1", ref images);
            Assert.Equal(new[] { Path.Combine(Dir, "callout_image_user1.png") }, images);

            string[] none = null;
            // This subfolder does not exist, and the test expects the lookup to leave the array
            // null.
            Apl.Utls.Utls.GetFileName(Path.Combine(Dir, "MediaFiles"), "special_alarm_user1", ref none);
            Assert.Null(none);
        }
    }
}
