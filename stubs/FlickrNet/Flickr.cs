// Stand-in for the FlickrNet library and the Flickr service behind it, which can't be had here.
// The folder named by the environment variable STUB_FLICKR_DIR plays Flickr: one folder for each
// user id, one sub-folder for each photo set (titled by the folder's name) and one .jpg for each
// photo (titled by its file name). A file named "pro" in a user's folder makes it a Pro account.
// Only the members that ConfigFrame and Flickr2Frame call are here.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace FlickrNet
{
    public class Flickr
    {
        private readonly string sharedSecret;
        private readonly string token;

        public Flickr(string apiKey, string sharedSecret, string token)
        {
            this.sharedSecret = sharedSecret;
            this.token = token;
        }

        public static bool CacheDisabled { get; set; }

        /// <summary>
        /// The cache folder is kept under this many bytes.
        /// </summary>
        public static long CacheSizeLimit { get; set; } = 50 * 1024 * 1024;

        /// <summary>
        /// A cached download younger than this is served instead of the photo.
        /// </summary>
        public static TimeSpan CacheTimeout { get; set; } = TimeSpan.FromDays(1);

        /// <summary>
        /// Sign-in is not rebuilt: a token and a shared secret count as authenticated.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return !String.IsNullOrEmpty(token) && !String.IsNullOrEmpty(sharedSecret); }
        }

        public Person PeopleGetInfo(string userId)
        {
            UserDirectory(userId);
            return new Person();
        }

        public Photosets PhotosetsGetList(string userId)
        {
            return new Photosets(Directory.GetDirectories(UserDirectory(userId))
                .OrderBy(set => set, StringComparer.Ordinal)
                .Select(set => new Photoset(userId + "/" + Path.GetFileName(set)))
                .ToArray());
        }

        public Photoset PhotosetsGetInfo(string photosetId)
        {
            SetDirectory(photosetId);
            return new Photoset(photosetId);
        }

        /// <summary>
        /// Returns page <paramref name="page"/> (from 1) of the set's photos, and throws past the last page.
        /// </summary>
        public Photoset PhotosetsGetPhotos(string photosetId, int page, int perPage)
        {
            string[] files = Directory.GetFiles(SetDirectory(photosetId), "*.jpg")
                .OrderBy(file => file, StringComparer.Ordinal).ToArray();
            if (page < 1 || (page > 1 && (page - 1) * perPage >= files.Length))
            {
                throw new ArgumentOutOfRangeException("page", "Page " + page + " of photo set " + photosetId + " does not exist.");
            }

            bool pro = File.Exists(Path.Combine(UserDirectory(photosetId.Split('/')[0]), "pro"));
            Photoset photoset = new Photoset(photosetId);
            photoset.PhotoCollection = files.Skip((page - 1) * perPage).Take(perPage)
                .Select(file => new Photo(file, pro)).ToArray();
            return photoset;
        }

        /// <summary>
        /// Returns the JPEG that a photo URL leads to, through the download cache unless it is disabled.
        /// </summary>
        public Stream DownloadPicture(string url)
        {
            if (CacheDisabled)
            {
                return new MemoryStream(Render(url));
            }

            Directory.CreateDirectory(CacheDirectory);
            string cached = Path.Combine(CacheDirectory, Hash(url) + ".jpg");
            if (!File.Exists(cached) || DateTime.Now - File.GetLastWriteTime(cached) >= CacheTimeout)
            {
                // A fresh name each time, moved into place once whole, so that an abort leaves no part-written entry.
                string fresh = Path.Combine(CacheDirectory, Path.GetRandomFileName());
                File.WriteAllBytes(fresh, Render(url));
                File.Delete(cached);
                File.Move(fresh, cached);
                TrimCache(cached);
            }
            return new MemoryStream(File.ReadAllBytes(cached));
        }

        public static void FlushCache()
        {
            if (Directory.Exists(CacheDirectory))
            {
                foreach (string file in Directory.GetFiles(CacheDirectory))
                {
                    File.Delete(file);
                }
            }
        }

        private static string CacheDirectory
        {
            get
            {
                string localAppData = Environment.GetEnvironmentVariable("LOCALAPPDATA") ??
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return Path.Combine(localAppData, "FlickrNet", "Cache");
            }
        }

        /// <summary>
        /// Deletes the oldest cached files, never the one just written, until the folder is under the limit.
        /// </summary>
        private static void TrimCache(string keep)
        {
            FileInfo[] files = new DirectoryInfo(CacheDirectory).GetFiles()
                .OrderBy(file => file.LastWriteTime).ToArray();
            long total = files.Sum(file => file.Length);
            foreach (FileInfo file in files)
            {
                if (total < CacheSizeLimit)
                {
                    break;
                }
                if (file.FullName != Path.GetFullPath(keep))
                {
                    total -= file.Length;
                    file.Delete();
                }
            }
        }

        private static string Hash(string text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }

        /// <summary>
        /// A URL is the photo's file URI, with "?size=N" for a copy whose long side is at most N pixels.
        /// </summary>
        private static byte[] Render(string url)
        {
            Uri uri = new Uri(url);
            if (uri.Query.Length == 0)
            {
                return File.ReadAllBytes(uri.LocalPath);
            }

            int size = Int32.Parse(uri.Query.Substring("?size=".Length));
            using (Image original = Image.FromFile(uri.LocalPath))
            {
                double scale = Math.Min(1.0, (double)size / Math.Max(original.Width, original.Height));
                using (Bitmap resized = new Bitmap(original, Math.Max(1, (int)Math.Round(original.Width * scale)),
                    Math.Max(1, (int)Math.Round(original.Height * scale))))
                using (MemoryStream stream = new MemoryStream())
                {
                    resized.Save(stream, ImageFormat.Jpeg);
                    return stream.ToArray();
                }
            }
        }

        internal static string UserDirectory(string userId)
        {
            string directory = Path.Combine(Environment.GetEnvironmentVariable("STUB_FLICKR_DIR") ?? String.Empty, userId ?? String.Empty);
            if (String.IsNullOrEmpty(userId) || userId.IndexOfAny(new char[] { '/', '\\' }) != -1 || !Directory.Exists(directory))
            {
                throw new ArgumentException("User not found: " + userId);
            }
            return directory;
        }

        private static string SetDirectory(string photosetId)
        {
            string[] parts = photosetId.Split('/');
            string directory = parts.Length == 2 ? Path.Combine(UserDirectory(parts[0]), parts[1]) : null;
            if (directory == null || !Directory.Exists(directory))
            {
                throw new ArgumentException("Photo set not found: " + photosetId);
            }
            return directory;
        }
    }

    public class Person
    {
    }

    public class Photosets
    {
        internal Photosets(Photoset[] photosets)
        {
            PhotosetCollection = photosets;
        }

        public Photoset[] PhotosetCollection { get; private set; }
    }

    public class Photoset
    {
        internal Photoset(string photosetId)
        {
            PhotosetId = photosetId;
            Title = photosetId.Substring(photosetId.IndexOf('/') + 1);
        }

        public string PhotosetId { get; private set; }

        public string Title { get; private set; }

        public Photo[] PhotoCollection { get; internal set; }
    }

    public class Photo
    {
        private readonly string uri;
        private readonly bool pro;

        internal Photo(string path, bool pro)
        {
            uri = new Uri(path).AbsoluteUri;
            this.pro = pro;
            Title = Path.GetFileNameWithoutExtension(path);
        }

        public string Title { get; private set; }

        public string SmallUrl
        {
            get { return uri + "?size=240"; }
        }

        public string MediumUrl
        {
            get { return uri + "?size=500"; }
        }

        public string LargeUrl
        {
            get { return uri + "?size=1024"; }
        }

        /// <summary>
        /// Only a Pro account's original is available.
        /// </summary>
        public string OriginalUrl
        {
            get
            {
                if (!pro)
                {
                    throw new InvalidOperationException("The original size is only available to Pro accounts.");
                }
                return uri;
            }
        }
    }
}
