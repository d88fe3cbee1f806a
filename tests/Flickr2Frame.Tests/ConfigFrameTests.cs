/*
 * Drives the ConfigFrame form, mostly without showing it. Fields are filled, and handlers such as
 * saveButton_Click, testButton_Click and SaveConfigFile are invoked by name through Private.
 * Machine supplies drives and Flickr photo sets, and Dialogs collects the message texts. The tests
 * check what Save writes onto a drive (settings XML, application files, exe.config and
 * autorun.inf) and what a newly shown form reads back from a configured drive. They also check how
 * the account type limits the download sizes and how Test and Save react to bad input.
 */
extern alias ConfigFrameExe;

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using ConfigFrameForm = ConfigFrameExe::Configure_Frame.ConfigFrame;

namespace Flickr2Frame.Tests
{
    public class ConfigFrameTests
    {
        /// <summary>
        /// A ConfigFrame form (of the given type, by default the built one) for the drive, filled in
        /// as a user would. Its Flickr values are the user id followed by "-key", "-token" and "-secret".
        /// </summary>
        internal static Form Filled(string drive, string frameType = "GenericUSB01", string size = "Large",
            string user = "alice", string account = "Free", string label = "Rowan", string order = "Sequential", Type type = null)
        {
            // The type argument lets a caller build the form from another loaded copy of the
            // assembly, as the installed-copy part of the save test does; by default it is the
            // ConfigFrame type referenced through the ConfigFrameExe alias.
            Form form = (Form)Activator.CreateInstance(type ?? typeof(ConfigFrameForm));
            // The label holds the drive path with a trailing backslash, the same form in which a
            // loaded form shows it and the tests compare it.
            Private.Get<Label>(form, "driveLetterLabel").Text = drive + "\\";
            Private.Get<ComboBox>(form, "frameTypeComboBox").SelectedItem = frameType;
            // Photos is typed as text rather than picked from the list, so it need not exist on
            // the drive.
            Private.Get<ComboBox>(form, "photoDirectoryComboBox").Text = "Photos";
            Private.Get<ComboBox>(form, "photoOrderComboBox").SelectedItem = order;
            Private.Get<TextBox>(form, "setLabelTextBox").Text = label;
            Private.Get<ComboBox>(form, "accountTypeComboBox").SelectedItem = account;
            Private.Get<ComboBox>(form, "downloadSizeComboBox").SelectedItem = size;
            Private.Get<TextBox>(form, "userIdTextBox").Text = user;
            // Each credential is derived from the user id, so a loaded form can be checked field
            // by field: a user id u gives u-key, u-token and u-secret.
            Private.Get<TextBox>(form, "apiKeyTextBox").Text = user + "-key";
            Private.Get<TextBox>(form, "authTokenTextBox").Text = user + "-token";
            Private.Get<TextBox>(form, "sharedSecretTextBox").Text = user + "-secret";
            return form;
        }

        [Fact]
        public void SaveWritesTheSettingsTheApplicationAndAutorunOntoTheFrame()
        {
            using (Machine machine = new Machine())
            using (Dialogs dialogs = new Dialogs())
            {
                string drive = machine.Drive("E");
                string application = Path.Combine(drive, "Flickr2Frame");
                Directory.CreateDirectory(application);
                // An existing exe.config holding one known setting and one unknown key shows which
                // values Save keeps, adds and drops.
                File.WriteAllText(Path.Combine(application, "Flickr2Frame.exe.config"),
                    "<configuration><appSettings><add key=\"latestPhotoCount\" value=\"7\" /><add key=\"retired\" value=\"1\" /></appSettings></configuration>");

                Form form = Filled(drive, "Philips02", order: "Random");
                // Save runs to completion inside this call, so every assertion below reads its
                // results.
                Private.Call(form, "saveButton_Click", form, EventArgs.Empty);

                // The first message reports the missing Photos folder, which Save then creates;
                // the second confirms the configuration.
                Assert.Contains(dialogs.Messages, message => message.Contains("does not currently exist"));
                Assert.Contains(dialogs.Messages, message => message.StartsWith("Flickr2Frame is now configured"));
                Assert.True(Directory.Exists(Path.Combine(drive, "Photos")));

                XmlDocument xml = new XmlDocument();
                xml.Load(Path.Combine(drive, "Flickr2Frame.xml"));
                Assert.Equal("Philips02", xml.SelectSingleNode("configuration/frame_type").InnerText);
                Assert.Equal("Photos", xml.SelectSingleNode("configuration/photo_directory").InnerText);
                Assert.Equal("Random", xml.SelectSingleNode("configuration/photo_order").InnerText);
                Assert.Equal("Large", xml.SelectSingleNode("configuration/photo_download_size").InnerText);
                Assert.Equal("Free", xml.SelectSingleNode("configuration/flickr_account_type").InnerText);
                Assert.Equal("Rowan", xml.SelectSingleNode("configuration/flickr_set_prefix").InnerText);
                // The four Flickr credentials are stored as Base64 text that no longer contains
                // the user id; FromBase64String throws a FormatException on anything else, which
                // fails the test.
                foreach (string name in new[] { "user_id", "api_key", "shared_secret", "authentication_token" })
                {
                    string value = xml.SelectSingleNode("configuration/flickr_" + name).InnerText;
                    Assert.DoesNotContain("alice", value);
                    Convert.FromBase64String(value);
                }

                // Save copies the application and its libraries into the Flickr2Frame folder on
                // the drive.
                foreach (string file in new[] { "Flickr2Frame.exe", "FlickrNet.dll", "ConfigFrame.exe", "Interop.IWshRuntimeLibrary.dll" })
                {
                    Assert.True(File.Exists(Path.Combine(application, file)), file);
                }
                XmlDocument config = new XmlDocument();
                config.Load(Path.Combine(application, "Flickr2Frame.exe.config"));
                // exe.config keeps the value already there (7), gets autoStartUpdate set to false,
                // and loses the retired key.
                Assert.Equal("7", config.SelectSingleNode("configuration/appSettings/add[@key='latestPhotoCount']/@value").Value);
                Assert.Equal("false", config.SelectSingleNode("configuration/appSettings/add[@key='autoStartUpdate']/@value").Value);
                Assert.Null(config.SelectSingleNode("configuration/appSettings/add[@key='retired']"));

                // autorun.inf opens the copied application by a path relative to the drive root.
                Assert.Equal(new[] { "[autorun]", "open=Flickr2Frame\\Flickr2Frame.exe", "action=Update your photo frame with Flickr2Frame" },
                    File.ReadAllLines(Path.Combine(drive, "autorun.inf")));
                // A successful save closes and disposes the form.
                Assert.True(form.IsDisposed);

                // A copy installed on the PC in a folder of the application's name is not on the frame.
                string installed = Path.Combine(machine.Root, "pc", "Flickr2Frame", "ConfigFrame.exe");
                Directory.CreateDirectory(Path.GetDirectoryName(installed));
                File.Copy(typeof(ConfigFrameForm).Assembly.Location, installed);
                string other = machine.Drive("F");
                // Assembly.LoadFile loads the copied ConfigFrame.exe from its new path, so the
                // form runs from the PC folder rather than the build output; Filled creates it
                // through the type argument.
                form = Filled(other, type: Assembly.LoadFile(installed).GetType("Configure_Frame.ConfigFrame"));
                Private.Call(form, "saveButton_Click", form, EventArgs.Empty);
                // Save from that copy still puts the application on drive F.
                Assert.True(File.Exists(Path.Combine(other, "Flickr2Frame", "Flickr2Frame.exe")));
            }
        }

        [Fact]
        public void ChoosingADriveLoadsItsSettingsAndListsItsFolders()
        {
            using (Machine machine = new Machine())
            using (Dialogs dialogs = new Dialogs())
            {
                string drive = machine.Drive("F");
                Directory.CreateDirectory(Path.Combine(drive, "Holiday"));
                // SaveConfigFile alone writes the settings without creating the Photos folder, so
                // Holiday stays the drive's only folder.
                Private.Call(Filled(drive, "Philips01", "Original", "bob", "Pro", "Kids", "Random"), "SaveConfigFile");

                ConfigFrameForm form = new ConfigFrameForm();
                form.Show();
                // The drive label is empty until the shown form has picked up the drive, so the
                // test waits on it before reading any field.
                Machine.WaitFor(() => Private.Get<Label>(form, "driveLetterLabel").Text.Length > 0);

                Assert.Equal(drive + "\\", Private.Get<Label>(form, "driveLetterLabel").Text);
                Assert.Equal("Philips01", Private.Get<ComboBox>(form, "frameTypeComboBox").Text);
                Assert.Equal("Photos", Private.Get<ComboBox>(form, "photoDirectoryComboBox").Text);
                Assert.Equal("Random", Private.Get<ComboBox>(form, "photoOrderComboBox").Text);
                Assert.Equal("Kids", Private.Get<TextBox>(form, "setLabelTextBox").Text);
                Assert.Equal("Pro", Private.Get<ComboBox>(form, "accountTypeComboBox").Text);
                Assert.Equal("Original", Private.Get<ComboBox>(form, "downloadSizeComboBox").Text);
                // The credentials come back decrypted, equal to what Filled typed in.
                Assert.Equal("bob", Private.Get<TextBox>(form, "userIdTextBox").Text);
                Assert.Equal("bob-key", Private.Get<TextBox>(form, "apiKeyTextBox").Text);
                Assert.Equal("bob-token", Private.Get<TextBox>(form, "authTokenTextBox").Text);
                Assert.Equal("bob-secret", Private.Get<TextBox>(form, "sharedSecretTextBox").Text);
                // The folder list holds the drive's actual folders, Holiday only, while the Photos
                // text comes from the settings even though no such folder exists.
                Assert.Equal(new[] { "Holiday" }, Private.Get<ComboBox>(form, "photoDirectoryComboBox").Items.Cast<string>());
            }
        }

        [Fact]
        public void TheAccountTypeChoosesTheDownloadSizes()
        {
            // Only the two combo boxes of an unshown form are used, so no Machine or Dialogs is
            // needed.
            ConfigFrameForm form = new ConfigFrameForm();
            ComboBox account = Private.Get<ComboBox>(form, "accountTypeComboBox");
            ComboBox size = Private.Get<ComboBox>(form, "downloadSizeComboBox");

            account.SelectedItem = "Free";
            size.SelectedItem = "Large";
            Assert.Equal(new[] { "Small", "Medium", "Large" }, size.Items.Cast<string>());

            // Switching to Pro replaces Large with Original; Large was selected and is no longer
            // listed, so the selection is cleared to -1.
            account.SelectedItem = "Pro";
            Assert.Equal(new[] { "Small", "Medium", "Original" }, size.Items.Cast<string>());
            Assert.Equal(-1, size.SelectedIndex);
        }

        [Fact]
        public void TestAcceptsAnExistingFlickrUserAndRefusesAnUnknownOne()
        {
            using (Machine machine = new Machine())
            using (Dialogs dialogs = new Dialogs())
            {
                string drive = machine.Drive("G");
                // Creating a set makes the user known, so the first Test succeeds; the failure
                // message for the unknown user names its user id.
                machine.PhotoSet("alice", "Flickr2Frame_Rowan_Animals");

                Private.Call(Filled(drive, user: "alice"), "testButton_Click", null, EventArgs.Empty);
                Private.Call(Filled(drive, user: "nobody"), "testButton_Click", null, EventArgs.Empty);

                // Each Test shows exactly one message, in call order.
                Assert.Equal(2, dialogs.Messages.Count);
                Assert.StartsWith("Successfully connected to Flickr", dialogs.Messages[0]);
                Assert.Contains("nobody", dialogs.Messages[1]);
            }
        }

        [Fact]
        public void AMissingFieldOrAMissingDriveStopsSave()
        {
            using (Machine machine = new Machine())
            using (Dialogs dialogs = new Dialogs())
            {
                string drive = machine.Drive("H");
                Form form = Filled(drive);
                TextBox label = Private.Get<TextBox>(form, "setLabelTextBox");
                // A single space counts as missing, so the set label gets an error and nothing is
                // saved.
                label.Text = " ";

                Private.Call(form, "saveButton_Click", form, EventArgs.Empty);
                Assert.Contains("Please specify the set label", Private.Get<ErrorProvider>(form, "errorProvider").GetError(label));

                label.Text = "Rowan";
                // With the field corrected, removing the drive folder makes Save fail on the drive
                // instead.
                Directory.Delete(drive);
                Private.Call(form, "saveButton_Click", form, EventArgs.Empty);
                Assert.Equal("This drive no longer exists.",
                    Private.Get<ErrorProvider>(form, "errorProvider").GetError(Private.Get<Label>(form, "driveLetterLabel")));

                // Neither failure shows a message or writes Flickr2Frame.xml, and Save stays
                // enabled for another try.
                Assert.Empty(dialogs.Messages);
                Assert.False(File.Exists(Path.Combine(drive, "Flickr2Frame.xml")));
                Assert.True(Private.Get<Button>(form, "saveButton").Enabled);
            }
        }
    }
}
