using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flickr2Frame.Tests
{
    /// <summary>
    /// Calls the forms' private handlers and steps as the programs do, and reads their state.
    /// </summary>
    internal static class Private
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, Any).Invoke(target, args);
            }
            catch (TargetInvocationException exception)
            {
                throw exception.InnerException;
            }
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, Any).GetValue(target);
        }
    }

    /// <summary>
    /// Answers the dialogs that open on this thread while it runs: message boxes are recorded and
    /// answered Yes (or OK), and any other dialog is handed to <see cref="OnDialog"/>, which by
    /// default clicks its OK button.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

        public readonly List<string> Messages = new List<string>();

        public Action<Form> OnDialog = form => form.AcceptButton.PerformClick();

        public Dialogs()
        {
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList())
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (text == null)
                    {
                        OnDialog(form);
                        continue;
                    }
                    Messages.Add((string)text.GetValue(form));
                    MessageBoxButtons buttons = (MessageBoxButtons)form.GetType().GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                    form.DialogResult = buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    /// <summary>
    /// Temporary folders that the stand-ins serve: drive folders (STUB_DRIVES) and a Flickr
    /// account folder (STUB_FLICKR_DIR), and the programs' own TEMP and LOCALAPPDATA folders.
    /// </summary>
    internal sealed class Machine : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "f2f-tests-" + Guid.NewGuid().ToString("N"));

        public Machine()
        {
            Directory.CreateDirectory(Path.Combine(Root, "temp"));
            Environment.SetEnvironmentVariable("STUB_DRIVES", String.Empty);
            Environment.SetEnvironmentVariable("STUB_FLICKR_DIR", Path.Combine(Root, "flickr"));
            Environment.SetEnvironmentVariable("LOCALAPPDATA", Path.Combine(Root, "local"));
            Environment.SetEnvironmentVariable("TEMP", Path.Combine(Root, "temp"));
            PublicVariables.tempDirPath = Path.Combine(Root, "temp", "Flickr2Frame");
            PublicVariables.localAppDirPath = Path.Combine(Root, "local", "Flickr2Frame");
            PublicVariables.frameDriveLetter = PublicVariables.photoNamePrefix = null;
            PublicVariables.photoNameSuffixDigits = PublicVariables.leaveFreeOnFrame = PublicVariables.latestPhotoCount = PublicVariables.additionalTasks = 0;
            PublicVariables.autoNamePhotos = PublicVariables.copyAllToRoot = PublicVariables.flushCache = PublicVariables.autoStartUpdate = false;
            PublicVariables.createStartMenuShortcut = PublicVariables.createDesktopShortcut = PublicVariables.flickrNetCacheDisabled = false;
            PublicVariables.flickrNetCacheSizeLimit = 100 * 1024 * 1024;
            PublicVariables.flickrNetCacheTimeoutSeconds = TimeSpan.FromDays(1);
            PublicVariables.photoOrder = PublicVariables.PhotoOrder.Sequential;
        }

        /// <summary>
        /// Makes a drive folder with a one-letter name and lists it in STUB_DRIVES.
        /// </summary>
        public string Drive(string letter, bool plugIn = true)
        {
            string drive = Path.Combine(Root, "drives", letter);
            Directory.CreateDirectory(drive);
            if (plugIn)
            {
                PlugIn(drive);
            }
            return drive;
        }

        public void PlugIn(string drive)
        {
            Environment.SetEnvironmentVariable("STUB_DRIVES", (Environment.GetEnvironmentVariable("STUB_DRIVES") + ":" + drive).Trim(':'));
        }

        /// <summary>
        /// Makes a photo set of the user with the given photos, each 1600 x 1200 pixels and
        /// taken on the given day of 2020, and returns its folder.
        /// </summary>
        public string PhotoSet(string user, string title, params string[] photos)
        {
            string set = Path.Combine(Root, "flickr", user, title);
            Directory.CreateDirectory(set);
            for (int i = 0; i < photos.Length; i++)
            {
                File.WriteAllBytes(Path.Combine(set, photos[i] + ".jpg"), Jpeg(1600, 1200, new DateTime(2020, 1, 1).AddDays(i)));
            }
            return set;
        }

        /// <summary>
        /// A JPEG that carries the EXIF date it was taken on.
        /// </summary>
        public static byte[] Jpeg(int width, int height, DateTime taken)
        {
            MemoryStream image = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                bitmap.Save(image, ImageFormat.Jpeg);
            }
            byte[] jpeg = image.ToArray();

            MemoryStream exif = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(exif);
            writer.Write(Encoding.ASCII.GetBytes("Exif\0\0II*\0"));
            writer.Write(8);
            writer.Write((short)1); writer.Write((ushort)0x8769); writer.Write((short)4); writer.Write(1); writer.Write(26); writer.Write(0);
            writer.Write((short)1); writer.Write((ushort)0x9003); writer.Write((short)2); writer.Write(20); writer.Write(44); writer.Write(0);
            writer.Write(Encoding.ASCII.GetBytes(taken.ToString("yyyy:MM:dd HH:mm:ss") + "\0"));

            MemoryStream result = new MemoryStream();
            result.Write(jpeg, 0, 2);
            result.Write(new byte[] { 0xFF, 0xE1, (byte)((exif.Length + 2) >> 8), (byte)(exif.Length + 2) }, 0, 4);
            exif.WriteTo(result);
            result.Write(jpeg, 2, jpeg.Length - 2);
            return result.ToArray();
        }

        /// <summary>
        /// Pumps this thread's messages until the condition holds, or fails after the timeout.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Close();
            }
            Environment.SetEnvironmentVariable("STUB_DRIVES", String.Empty);
            try { Directory.Delete(Root, true); }
            catch (IOException) { }
        }
    }
}
