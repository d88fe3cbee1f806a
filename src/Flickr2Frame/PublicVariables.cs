/*
 * Holds process-wide settings as static fields that every class reads and writes directly. Fields
 * read from appSettings are loaded once, when the class is first used. A missing key becomes 0 or
 * false, because Convert treats null that way. A value that can't be parsed makes initialization
 * throw, and the class can't be used afterwards.
 */
using System;
using System.Configuration;
using System.IO;

namespace Flickr2Frame
{
    class PublicVariables
    {
        /// <summary>
        /// Apart from additionalTasks, which Program increments, each value comes from the config
        /// key of the same name. A missing key yields 0.
        /// </summary>
        static public int
            additionalTasks = 0,
            flickrNetCacheSizeLimit = Convert.ToInt32(ConfigurationManager.AppSettings["flickrNetCacheSizeLimit"])
            , photoNameSuffixDigits = Convert.ToInt32(ConfigurationManager.AppSettings["photoNameSuffixDigits"])
            , leaveFreeOnFrame = Convert.ToInt32(ConfigurationManager.AppSettings["leaveFreeOnFrame"])
            , latestPhotoCount = Convert.ToInt32(ConfigurationManager.AppSettings["latestPhotoCount"])
            ;

        public const int
            frameDetectionTimeout = 10000,
            photosPerPage = 500,
            overallTasks = 10,
            marqueeAnimationSpeed = 50;
        
        public enum PhotoOrder
            {
                Sequential, Random
            }
        /// <summary>
        /// The default is Sequential unless something reassigns it.
        /// </summary>
        static public PhotoOrder photoOrder = PhotoOrder.Sequential;


        public enum SupportedFrames
        {
            GenericUSB01,
            Philips01,
            Philips02
        }
        static public SupportedFrames frameType = SupportedFrames.GenericUSB01;

        public enum PhotoSize
        {
            Small, Medium, Large, Original
        }
        /// <summary>
        /// This field has no initializer, so it starts as Small, the enum's zero member.
        /// </summary>
        static public PhotoSize photoDownloadSize;

        /// <summary>
        /// The two directory paths are built when the class is initialized. If the variable is
        /// undefined, ExpandEnvironmentVariables leaves the %NAME% text in place, which gives a
        /// relative path. The other strings stay null until they are assigned.
        /// </summary>
        static public string
            frameDriveLetter = null
            , flickrSetPrefix = null
            , tempDirPath = Path.Combine(Environment.ExpandEnvironmentVariables("%TEMP%"), "Flickr2Frame")
            , localAppDirPath = Path.Combine(Environment.ExpandEnvironmentVariables("%LOCALAPPDATA%"), "Flickr2Frame")
            , photoDirectory = null
            , flickrApiKey = null
            , flickrSharedSecret = null
            , flickrAuthenticationToken = null
            , flickrUserId = null
            , photoNamePrefix = ConfigurationManager.AppSettings["photoNamePrefix"];
        
        /// <summary>
        /// Each config value must read "true" or "false", in any case. flushCache is set only by
        /// the /FLUSH switch.
        /// </summary>
        static public bool
            copyAllToRoot = Convert.ToBoolean(ConfigurationManager.AppSettings["copyAllToRoot"])
            , flushCache = false
            , autoStartUpdate = Convert.ToBoolean(ConfigurationManager.AppSettings["autoStartUpdate"])
            , autoNamePhotos = Convert.ToBoolean(ConfigurationManager.AppSettings["autoNamePhotos"])
            , flickrNetCacheDisabled = Convert.ToBoolean(ConfigurationManager.AppSettings["flickrNetCacheDisabled"])
            , createStartMenuShortcut = Convert.ToBoolean(ConfigurationManager.AppSettings["createStartMenuShortcut"])
            , createDesktopShortcut = Convert.ToBoolean(ConfigurationManager.AppSettings["createDesktopShortcut"])
            ;

        /// <summary>
        /// The config value is a count of seconds: "3600" gives one hour. A missing key gives
        /// TimeSpan.Zero.
        /// </summary>
        static public TimeSpan flickrNetCacheTimeoutSeconds = new TimeSpan(0, 0, Convert.ToInt32(ConfigurationManager.AppSettings["flickrNetCacheTimeoutSeconds"]));

        /// <summary>
        /// additionalExceptionBlurb begins with two carriage returns, which put a gap between it
        /// and any text it is appended to.
        /// </summary>
        public const string
            flickr2FrameXmlName = "Flickr2Frame.xml"
            , tempDirName = "Flickr2Frame"
            , localAppDirName = "Flickr2Frame"
            , localAppXmlName = "Flickr2Frame.xml"
            , setNamePrefix = "Flickr2Frame"
            , setNameDelimiter = "_"
            , additionalExceptionBlurb = "\r\rIf this problem persists, please email support@photo-tool.example, including as many details as possible.";
    }
}
