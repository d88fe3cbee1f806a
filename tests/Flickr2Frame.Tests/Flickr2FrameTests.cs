/*
 * Runs the Flickr2Frame main form against a prepared machine. Frame configures a drive through
 * ConfigFrame's SaveConfigFile and seeds it with an old photo and album, Sets or PhotoSet puts
 * photo sets on the Flickr side, and Ready shows the form and waits until the frame is found.
 * Update clicks the action button and waits for updateFrameThread to end. The tests then read the
 * status label, the button text, the PublicVariables static settings and the files on the drive.
 * Other tests call private members by name to check copy order, shortcuts, text-to-setting maps,
 * LONGNAME texts and encryption on their own.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using MainForm = Flickr2Frame.Flickr2Frame;

namespace Flickr2Frame.Tests
{
    public class Flickr2FrameTests
    {
        /// <summary>
        /// A drive configured by ConfigFrame, with an old photo and album in its photo directory.
        /// </summary>
        private static string Frame(Machine machine, string frameType = "GenericUSB01", string size = "Large", bool plugIn = true)
        {
            // plugIn is passed on to machine.Drive; the detection test passes false and plugs the
            // drive in later with PlugIn.
            string drive = machine.Drive("E", plugIn);
            // The drive's settings are exactly what ConfigFrame saves, so these tests also cover
            // reading the other program's output.
            Private.Call(ConfigFrameTests.Filled(drive, frameType, size), "SaveConfigFile");
            // An old album and an old photo let the tests see whether an update cleared the
            // previous contents.
            Directory.CreateDirectory(Path.Combine(drive, "Photos", "Old album"));
            File.WriteAllText(Path.Combine(drive, "Photos", "old.jpg"), "old");
            return drive;
        }

        private static void Sets(Machine machine)
        {
            // Three sets carry the Flickr2Frame_ prefix with the configured label and hold four
            // photos in all (Cat, Dog, Tower, Hill); the set under another label and the
            // unprefixed Holiday must be skipped.
            machine.PhotoSet("alice", "Flickr2Frame_Rowan_Animals", "Cat", "Dog");
            machine.PhotoSet("alice", "Flickr2Frame_Rowan_Buildings", "Tower");
            machine.PhotoSet("alice", "Flickr2Frame_Rowan_Landscapes", "Hill");
            machine.PhotoSet("alice", "Flickr2Frame_Other_Cars", "Van");
            machine.PhotoSet("alice", "Holiday", "Beach");
        }

        private static MainForm Ready()
        {
            MainForm form = new MainForm();
            form.Show();
            // The status text is the sign that the frame was found and its settings read.
            Machine.WaitFor(() => Status(form) == "Ready to update frame.");
            return form;
        }

        private static string Status(MainForm form)
        {
            return Private.Get<Label>(form, "statusLabel").Text;
        }

        private static Button Action(MainForm form)
        {
            return Private.Get<Button>(form, "actionButton");
        }

        /// <summary>
        /// Clicks Update Frame and waits until the update has ended.
        /// </summary>
        private static void Update(MainForm form)
        {
            Assert.Equal("Update Frame", Action(form).Text);
            Action(form).PerformClick();
            // The thread field is read after the click, once the update has started it; 60 is the
            // wait limit passed to WaitFor for the whole update.
            Thread update = Private.Get<Thread>(form, "updateFrameThread");
            Machine.WaitFor(() => !update.IsAlive, 60);
        }

        private static string[] Files(string directory)
        {
            // Paths come back relative to the directory (the +1 drops the separator) and sorted,
            // so expected arrays can be written in name order.
            return Directory.GetFiles(directory, "*", SearchOption.AllDirectories)
                .Select(file => file.Substring(directory.Length + 1)).OrderBy(file => file).ToArray();
        }

        [Fact]
        public void AtStartTheFrameIsFoundAndItsSettingsRead()
        {
            using (Machine machine = new Machine())
            using (new Dialogs())
            {
                // Philips02 and Medium differ from Filled's defaults, so the settings checked
                // below must have come from the drive.
                string drive = Frame(machine, "Philips02", "Medium");
                MainForm form = Ready();

                // The settings land in PublicVariables' static fields, with the credentials
                // decrypted back to the values Filled typed in.
                Assert.Equal(drive + "\\", PublicVariables.frameDriveLetter);
                Assert.Equal("Update Frame", Action(form).Text);
                Assert.Equal(PublicVariables.SupportedFrames.Philips02, PublicVariables.frameType);
                Assert.Equal(PublicVariables.PhotoSize.Medium, PublicVariables.photoDownloadSize);
                Assert.Equal("Rowan", PublicVariables.flickrSetPrefix);
                Assert.Equal("Photos", PublicVariables.photoDirectory);
                Assert.Equal("alice", PublicVariables.flickrUserId);
                Assert.Equal("alice-key", PublicVariables.flickrApiKey);
                Assert.Equal("alice-token", PublicVariables.flickrAuthenticationToken);
                Assert.Equal("alice-secret", PublicVariables.flickrSharedSecret);
            }
        }

        [Fact]
        public void UpdateFrameReplacesThePhotosWithEveryMatchingSet()
        {
            using (Machine machine = new Machine())
            using (Dialogs dialogs = new Dialogs())
            {
                string drive = Frame(machine);
                Sets(machine);
                MainForm form = Ready();
                Update(form);

                Assert.StartsWith("Update complete.", Status(form));
                Assert.Equal("Close", Action(form).Text);
                // Each matching set becomes a folder named by the set title after the prefix,
                // holding photos named by their titles; Other_Cars and Holiday are left out.
                Assert.Equal(new[] { "Animals/Cat.jpg", "Animals/Dog.jpg", "Buildings/Tower.jpg", "Landscapes/Hill.jpg" },
                    Files(Path.Combine(drive, "Photos")));
                // The old album is gone, so the update cleared the photo directory.
                Assert.False(Directory.Exists(Path.Combine(drive, "Photos", "Old album")));
                using (Image photo = Image.FromFile(Path.Combine(drive, "Photos", "Animals", "Cat.jpg")))
                {
                    // Large asks for the ?size=1024 copy, so the long side comes out at 1024; a
                    // 4:3 photo therefore becomes 1024 by 768.
                    Assert.Equal(new Size(1024, 768), photo.Size);
                }
                // The temporary download folder in tempDirPath is removed once the update ends.
                Assert.False(Directory.Exists(PublicVariables.tempDirPath));
                Assert.Empty(dialogs.Messages);
                // After an update the button reads Close, and clicking it disposes the form.
                Action(form).PerformClick();
                Assert.True(form.IsDisposed);
            }
        }

        [Fact]
        public void ASetOfMoreThanOnePageIsDownloadedWhole()
        {
            using (Machine machine = new Machine())
            using (new Dialogs())
            {
                string drive = Frame(machine, size: "Small");
                string set = machine.PhotoSet("alice", "Flickr2Frame_Rowan_Many");
                // Every file gets the same 32 by 32 JPEG, so only the count matters.
                byte[] photo = Machine.Jpeg(32, 32, new DateTime(2020, 1, 1));
                // At 500 per page, 501 photos span two pages: page 2 holds the last one, and page
                // 3 would throw since (3-1)*500 = 1000 >= 501.
                for (int number = 1; number <= 501; number++)
                {
                    File.WriteAllBytes(Path.Combine(set, number + ".jpg"), photo);
                }
                Update(Ready());
                // All 501 photos arrive in the set's folder, so no page was lost.
                Assert.Equal(501, Files(Path.Combine(drive, "Photos", "Many")).Length);
            }
        }

        [Fact]
        public void PhilipsFramesGetTheirOwnFoldersAndNames()
        {
            using (Machine machine = new Machine())
            using (new Dialogs())
            {
                string drive = Frame(machine, "Philips01", "Small");
                Sets(machine);
                // A leftover Phi_0009.jpg in the Philips01 folder must be replaced, not numbered
                // after.
                Directory.CreateDirectory(Path.Combine(drive, "DCIM", "100FRAME"));
                File.WriteAllText(Path.Combine(drive, "DCIM", "100FRAME", "Phi_0009.jpg"), "old");
                Update(Ready());
                // Philips01 puts all four photos flat in DCIM\100FRAME, numbered from Phi_0001
                // with four digits.
                Assert.Equal(new[] { "Phi_0001.jpg", "Phi_0002.jpg", "Phi_0003.jpg", "Phi_0004.jpg" }, Files(Path.Combine(drive, "DCIM", "100FRAME")));
                using (Image photo = Image.FromFile(Path.Combine(drive, "DCIM", "100FRAME", "Phi_0001.jpg")))
                {
                    // Small asks for the ?size=240 copy, so a photo wider than it is tall comes
                    // out 240 wide.
                    Assert.Equal(240, photo.Width);
                }
            }

            using (Machine machine = new Machine())
            using (new Dialogs())
            {
                string drive = Frame(machine, "Philips02");
                Sets(machine);
                MainForm form = Ready();
                Update(form);
                string albums = Path.Combine(drive, "ALBUM");
                // Philips02 makes one numbered ALBUM folder per set, from 000ALBUM upward; which
                // set gets which number is not checked, hence the sorting.
                Assert.Equal(new[] { "000ALBUM", "001ALBUM", "002ALBUM" }, Directory.GetDirectories(albums).Select(Path.GetFileName).OrderBy(name => name));
                // Each album's LONGNAME file holds CalculateLONGNAMEText of its set title,
                // compared as sorted lists.
                Assert.Equal(new[] { "Animals", "Buildings", "Landscapes" }.Select(form.CalculateLONGNAMEText).OrderBy(text => text),
                    Directory.GetDirectories(albums).Select(album => File.ReadAllText(Path.Combine(album, "LONGNAME"))).OrderBy(text => text));
                // The Animals album is found by its LONGNAME text, and its two photos are numbered
                // from Phi_0001 again.
                Assert.Equal(new[] { "LONGNAME", "Phi_0001.jpg", "Phi_0002.jpg" }, Files(Directory.GetDirectories(albums)
                    .Single(album => File.ReadAllText(Path.Combine(album, "LONGNAME")).StartsWith("Animals "))));
            }
        }

        [Fact]
        public void PhotosAreCopiedInOrderWithTheLatestFirst()
        {
            using (Machine machine = new Machine())
            {
                // No Flickr side is used: five source photos are written straight into a download
                // folder, and CopyPhotosToFrame is called directly.
                string drive = machine.Drive("E");
                string set = Path.Combine(machine.Root, "download", "Set");
                Directory.CreateDirectory(set);
                // Each entry pairs a file name with a day number for Machine.Jpeg, so every file
                // differs in bytes; b gets day 5, the latest.
                string[] days = { "a:1", "b:5", "c:3", "d:2", "e:4" };
                foreach (string day in days)
                {
                    File.WriteAllBytes(Path.Combine(set, day[0] + ".jpg"), Machine.Jpeg(32, 32, new DateTime(2020, 1, Int32.Parse(day.Substring(2)))));
                }
                MainForm form = new MainForm();
                PublicVariables.frameDriveLetter = drive + "\\";
                // copyAllToRoot puts every photo directly in the photo directory, and
                // autoNamePhotos with prefix P and one digit names them P1 to P5.
                PublicVariables.copyAllToRoot = PublicVariables.autoNamePhotos = true;
                PublicVariables.photoNamePrefix = "P";
                PublicVariables.photoNameSuffixDigits = 1;

                // Each run copies the scrambled list d, b, e, a, c into a fresh folder named after
                // the run, then matches P1 to P5 back to their sources by comparing bytes, which
                // gives the order of copying.
                Func<string, string[]> copy = photoDirectory =>
                {
                    PublicVariables.photoDirectory = photoDirectory;
                    ArrayList photos = new ArrayList(new[] { "d", "b", "e", "a", "c" }.Select(name => Path.Combine(set, name + ".jpg")).ToArray());
                    Private.Call(form, "CopyPhotosToFrame", photos);
                    return Enumerable.Range(1, 5).Select(number => File.ReadAllBytes(Path.Combine(drive, photoDirectory, "P" + number + ".jpg")))
                        .Select(copied => "abcde".Single(name => File.ReadAllBytes(Path.Combine(set, name + ".jpg")).SequenceEqual(copied)).ToString())
                        .ToArray();
                };

                // Sequential sorts the scrambled input into name order.
                Assert.Equal(new[] { "a", "b", "c", "d", "e" }, copy("Sequential"));
                PublicVariables.latestPhotoCount = 2;
                // With latestPhotoCount at 2, the two latest come first (b on day 5, then e on day
                // 4) and the rest follow in name order.
                Assert.Equal(new[] { "b", "e", "a", "c", "d" }, copy("Latest"));
                PublicVariables.latestPhotoCount = 0;
                PublicVariables.photoOrder = PublicVariables.PhotoOrder.Random;
                // Any order may come out, the sorted one too, so one of three has to differ from it.
                string[][] random = new[] { "Random1", "Random2", "Random3" }.Select(copy).ToArray();
                // Every random run must still be a permutation of all five.
                Assert.All(random, order => Assert.Equal(new[] { "a", "b", "c", "d", "e" }, order.OrderBy(name => name)));
                Assert.Contains(random, order => !order.SequenceEqual(new[] { "a", "b", "c", "d", "e" }));
            }
        }

        [Fact]
        public void FlushEmptiesTheDownloadCache()
        {
            using (Machine machine = new Machine())
            using (new Dialogs())
            {
                string drive = Frame(machine);
                Sets(machine);
                // The stale file in the download cache must be removed by /flush before the update
                // fills the cache again.
                string cache = Path.Combine(machine.Root, "local", "FlickrNet", "Cache");
                Directory.CreateDirectory(cache);
                File.WriteAllText(Path.Combine(cache, "stale.jpg"), "stale");

                // A WinForms timer plays the user: it clicks the action button when the form is
                // ready and again when it offers Close, so the run through Main ends without a
                // person.
                System.Windows.Forms.Timer user = new System.Windows.Forms.Timer { Interval = 100 };
                user.Tick += delegate
                {
                    MainForm form = Application.OpenForms.OfType<MainForm>().SingleOrDefault();
                    if (form != null && (Status(form) == "Ready to update frame." || Action(form).Text == "Close"))
                    {
                        Action(form).PerformClick();
                    }
                };
                user.Start();
                // Main is private and static, so it is reached by reflection, with /flush as its
                // only argument.
                typeof(MainForm).Assembly.GetType("Flickr2Frame.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { new[] { "/flush" } });
                user.Dispose();

                Assert.False(File.Exists(Path.Combine(cache, "stale.jpg")));
                // Four files remain, one cache entry per downloaded photo (Cat, Dog, Tower, Hill),
                // each named by the SHA-1 of its URL.
                Assert.Equal(4, Directory.GetFiles(cache).Length);
                Assert.Equal(4, Files(Path.Combine(drive, "Photos")).Length);
            }
        }

        [Fact]
        public void TheDeleteWarningCanBeHiddenForLaterUpdates()
        {
            using (Machine machine = new Machine())
            using (Dialogs dialogs = new Dialogs())
            {
                string drive = Frame(machine);
                Sets(machine);
                string shown = null;
                // The dialog handler records the warning text, ticks the box to hide the warning
                // and accepts, as a user would.
                dialogs.OnDialog = dialog =>
                {
                    shown = dialog.Controls.OfType<Label>().Single().Text;
                    dialog.Controls.OfType<CheckBox>().Single().Checked = true;
                    dialog.AcceptButton.PerformClick();
                };
                Update(Ready());
                // The warning's {0} slot was filled with the photo directory on the drive.
                Assert.Contains(drive + "\\Photos", shown);

                XmlDocument settings = new XmlDocument();
                // The choice is kept in a per-user settings file, not on the drive.
                settings.Load(Path.Combine(machine.Root, "local", "Flickr2Frame", "Flickr2Frame.xml"));
                Assert.Equal("true", settings.SelectSingleNode("flickr2frame/hide_delete_warning").InnerText);

                // From here on any dialog fails the test, so the second update must skip the
                // warning.
                dialogs.OnDialog = dialog => { throw new InvalidOperationException("The warning was shown again."); };
                // A fresh old photo shows that the second update still deletes without asking.
                File.WriteAllText(Path.Combine(drive, "Photos", "old.jpg"), "old");
                MainForm form = Ready();
                Update(form);
                Assert.StartsWith("Update complete.", Status(form));
                Assert.False(File.Exists(Path.Combine(drive, "Photos", "old.jpg")));
            }
        }

        [Fact]
        public void CancellingTheDeleteWarningKeepsTheOldPhotos()
        {
            using (Machine machine = new Machine())
            using (Dialogs dialogs = new Dialogs())
            {
                string drive = Frame(machine);
                Sets(machine);
                // Cancelling the delete warning ends the update before anything on the frame
                // changes.
                dialogs.OnDialog = dialog => dialog.CancelButton.PerformClick();
                MainForm form = Ready();
                Update(form);
                Assert.Equal("Update cannot continue unless existing photos are deleted on frame.", Status(form));
                // The old photo is still the only file in the photo directory.
                Assert.Equal(new[] { "old.jpg" }, Files(Path.Combine(drive, "Photos")));
            }
        }

        [Fact]
        public void SelectFrameRefusesADriveWithoutAGoodConfiguration()
        {
            using (Machine machine = new Machine())
            using (Dialogs dialogs = new Dialogs())
            {
                // The drive exists but has no Flickr2Frame.xml, so the form falls back to Select
                // Frame.
                string drive = machine.Drive("E");
                MainForm form = new MainForm();
                form.Show();
                Machine.WaitFor(() => Action(form).Text == "Select Frame");

                Action(form).PerformClick();
                Assert.StartsWith("The selected drive does not contain a valid configuration file", dialogs.Messages.Single());
                Assert.Equal("Selected frame is not configured.", Status(form));

                // An empty configuration element makes a file that exists but lacks every setting;
                // it produces the reading error and keeps Select Frame.
                File.WriteAllText(Path.Combine(drive, "Flickr2Frame.xml"), "<configuration />");
                dialogs.Messages.Clear();
                Action(form).PerformClick();
                Assert.StartsWith("There was an error reading the configuration file", dialogs.Messages.Last());
                Assert.Equal("Error reading Flickr2Frame configuration.", Status(form));
                Assert.Equal("Select Frame", Action(form).Text);
            }
        }

        [Fact]
        public void ADriveThatAppearsWhileWaitingIsDetected()
        {
            using (Machine machine = new Machine())
            using (new Dialogs())
            {
                // The frame is configured but not yet plugged in, so the form starts on Select
                // Frame.
                string drive = Frame(machine, plugIn: false);
                MainForm form = new MainForm();
                form.Show();
                Machine.WaitFor(() => Action(form).Text == "Select Frame");

                machine.PlugIn(drive);
                // Plugging the drive in, with no click, is enough to bring the form to ready.
                Machine.WaitFor(() => Status(form) == "Ready to update frame.");
                Assert.Equal(drive + "\\", PublicVariables.frameDriveLetter);
            }
        }

        [Fact]
        public void CancelStopsTheUpdateAndKeepsTheOldPhotos()
        {
            using (Machine machine = new Machine())
            using (new Dialogs())
            {
                string drive = Frame(machine);
                // Forty photos make the update long enough to be cancelled part way.
                machine.PhotoSet("alice", "Flickr2Frame_Rowan_Big", Enumerable.Range(1, 40).Select(number => "Photo" + number).ToArray());
                MainForm form = Ready();
                Action(form).PerformClick();
                // Cancel is clicked once the file status has reached the third of forty photos.
                Machine.WaitFor(() => Private.Get<Label>(form, "fileStatusLabel").Text.StartsWith("3 of 40"));

                // A Cancel that waits for ever is woken from another thread, so that the test fails instead.
                Thread window = Thread.CurrentThread;
                using (new System.Threading.Timer(state => window.Interrupt(), null, 10000, Timeout.Infinite))
                {
                    // During an update the same button cancels it; the assertions that follow rely
                    // on the click returning only after the update thread has stopped.
                    Action(form).PerformClick();
                }

                Assert.Equal("Update cancelled.", Status(form));
                Assert.Equal("Update Frame", Action(form).Text);
                Assert.False(Private.Get<Thread>(form, "updateFrameThread").IsAlive);
                // The old photo stays, so nothing on the frame was replaced before the cancel.
                Assert.Equal(new[] { "old.jpg" }, Files(Path.Combine(drive, "Photos")));
                // A later update on the same form starts fresh and completes with all 40 photos.
                Update(form);
                Assert.StartsWith("Update complete.", Status(form));
                Assert.Equal(40, Files(Path.Combine(drive, "Photos")).Length);
            }
        }

        [Fact]
        public void TheShortcutSettingsWriteTheirShortcuts()
        {
            using (Machine machine = new Machine())
            {
                MainForm form = new MainForm();
                // The shortcuts are files named Flickr2Frame.lnk in the Programs and Desktop
                // folders.
                string[] shortcuts = new[] { Environment.SpecialFolder.Programs, Environment.SpecialFolder.Desktop }
                    .Select(folder => Path.Combine(Environment.GetFolderPath(folder), "Flickr2Frame.lnk")).ToArray();
                try
                {
                    // Before the settings are turned on, neither update method writes a shortcut.
                    Private.Call(form, "UpdateStartMenuShortcut");
                    Private.Call(form, "UpdateDesktopShortcut");
                    Assert.DoesNotContain(shortcuts, File.Exists);

                    PublicVariables.createStartMenuShortcut = PublicVariables.createDesktopShortcut = true;
                    Private.Call(form, "UpdateStartMenuShortcut");
                    Private.Call(form, "UpdateDesktopShortcut");
                    foreach (string shortcut in shortcuts)
                    {
                        // Each shortcut's working directory is the application's base directory.
                        Assert.Contains("WorkingDirectory=" + AppDomain.CurrentDomain.BaseDirectory, File.ReadAllLines(shortcut));
                    }
                }
                finally
                {
                    // The shortcuts are deleted in finally so that a failing assertion does not
                    // leave them behind for other tests.
                    Array.ForEach(shortcuts, File.Delete);
                }
            }
        }

        [Fact]
        public void UpdateStopsWithAStatusWhenNothingCanBeCopied()
        {
            using (Machine machine = new Machine())
            using (Dialogs dialogs = new Dialogs())
            {
                string drive = Frame(machine);
                // Only a set without the Flickr2Frame_ prefix exists, so the update finds no set
                // for the label.
                machine.PhotoSet("alice", "Holiday", "Beach");
                MainForm form = Ready();
                Update(form);
                Assert.Equal("No Sets on Flickr for \"Rowan\".", Status(form));

                machine.PhotoSet("alice", "Flickr2Frame_Rowan_Animals", "Cat");
                // Asking for Original on the Free account from Filled downloads nothing, and the
                // update reports that.
                PublicVariables.photoDownloadSize = PublicVariables.PhotoSize.Original;
                Update(form);
                Assert.Equal("No photos were downloaded from Flickr.", Status(form));

                // With the photo directory gone, the update stops before copying.
                Directory.Delete(Path.Combine(drive, "Photos"), true);
                Update(form);
                Assert.StartsWith("Could not locate", Status(form));
                // All three stops show only a status, never a message.
                Assert.Empty(dialogs.Messages);
            }
        }

        [Fact]
        public void ConfigurationTextsMapToSettings()
        {
            MainForm form = new MainForm();
            // map calls a private parser by name and returns its result boxed.
            Func<string, string, object> map = (method, text) => Private.Call(form, method, text);
            Assert.Equal(PublicVariables.SupportedFrames.Philips01, map("StringToSupportedFrames", "philips01"));
            // Matching ignores case, and a text that matches no value falls back to GenericUSB01,
            // Sequential or Original.
            Assert.Equal(PublicVariables.SupportedFrames.GenericUSB01, map("StringToSupportedFrames", "Philips03"));
            Assert.Equal(PublicVariables.PhotoOrder.Random, map("StringToPhotoOrder", "RANDOM"));
            Assert.Equal(PublicVariables.PhotoOrder.Sequential, map("StringToPhotoOrder", "Shuffled"));
            Assert.Equal(PublicVariables.PhotoSize.Medium, map("StringToPhotoSize", "medium"));
            Assert.Equal(PublicVariables.PhotoSize.Original, map("StringToPhotoSize", "Huge"));
        }

        [Fact]
        public void LongNameTextsFollowTheFrameRules()
        {
            MainForm form = new MainForm();
            // The text is the name padded to 24 characters and followed by four digits computed by
            // CalculateLONGNAMEText.
            Assert.Equal("Ab 1".PadRight(24) + "0884", form.CalculateLONGNAMEText("Ab 1"));
            // A slash in the name becomes an underscore.
            Assert.Equal("x_y".PadRight(24) + "1008", form.CalculateLONGNAMEText("x/y"));
            Assert.Equal("a.b".PadRight(24) + "0913", form.CalculateLONGNAMEText("a.b"));
            // A 20-character name keeps only its first 17 characters in the padded part.
            Assert.Equal("abcdefghijklmnopq".PadRight(24), form.CalculateLONGNAMEText("abcdefghijklmnopqrst").Substring(0, 24));
        }

        [Fact]
        public void EncryptedTextsComeBackOnlyWithTheirKey()
        {
            StringEncryption encryption = new StringEncryption();
            // The key is eight characters long, and the encrypted text differs from the input.
            string encrypted = encryption.Encrypt("alice-secret", "8charKey");
            Assert.NotEqual("alice-secret", encrypted);
            Assert.Equal("alice-secret", encryption.Decrypt(encrypted, "8charKey"));
            // Decrypting with a different eight-character key throws a CryptographicException
            // rather than returning wrong text.
            Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => encryption.Decrypt(encrypted, "otherKey"));
        }
    }
}
