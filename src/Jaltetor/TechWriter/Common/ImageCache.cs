using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Ionic.Zip;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// The images of a project, kept as files in a cache folder. Each image is known by its key
    /// (group and name, see ImageFile.Key) and stored under its Id, which is its file name in the
    /// folder. A project zip holds the images under "images/" and their details in manifest.xml.
    /// </summary>
    public class ImageCache
    {
        #region Members

        private string mCacheFolder;

        private Dictionary<string, ImageFile> mImages = new Dictionary<string, ImageFile>();

        #endregion

        #region Constructors

        /// <summary>
        /// An empty cache in a new temporary folder.
        /// </summary>
        public ImageCache()
            : this(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), null)
        {
        }

        /// <summary>
        /// A cache in the given folder, which is emptied first. The images and manifest of the
        /// zip, when there is one, are read before this returns, so the caller may dispose it.
        /// </summary>
        public ImageCache(string cacheFolder, ZipFile zipFile)
        {
            if (cacheFolder == null)
            {
                throw new ArgumentNullException("cacheFolder");
            }
            this.mCacheFolder = cacheFolder;
            if (Directory.Exists(cacheFolder))
            {
                Directory.Delete(cacheFolder, true);
            }
            Directory.CreateDirectory(cacheFolder);

            if (zipFile != null && zipFile["manifest.xml"] != null)
            {
                Manifest manifest;
                using (StreamReader reader = new StreamReader(zipFile["manifest.xml"].OpenReader()))
                {
                    manifest = Manifest.Deserialize(reader);
                }
                foreach (PropertyGroup properties in manifest.Images)
                {
                    ImageFile file = new ImageFile(properties);
                    using (FileStream stream = File.Create(Path.Combine(cacheFolder, file.Id)))
                    {
                        zipFile["images/" + file.Id].Extract(stream);
                    }
                    this.mImages[file.Key] = file;
                }
            }
        }

        #endregion

        #region Properties

        public int ImageCount
        {
            get
            {
                return this.mImages.Count;
            }
        }

        public string CacheFolder
        {
            get
            {
                return this.mCacheFolder;
            }
        }

        #endregion

        #region Methods

        public bool Contains(string name, string group)
        {
            return this.mImages.ContainsKey(new ImageFile(name, group).Key);
        }

        /// <summary>
        /// Stores the image under the name and group, replacing an image with the same key, and
        /// returns the key.
        /// </summary>
        public string PutImage(Bitmap image, string name, string group)
        {
            ImageFile file = new ImageFile(name, group);
            ImageFile old = this.GetImageFile(file.Key);
            if (old != null)
            {
                File.Delete(Path.Combine(this.mCacheFolder, old.Id));
            }
            ImageFormat format = image.RawFormat.Equals(ImageFormat.Jpeg) ? ImageFormat.Jpeg
                : image.RawFormat.Equals(ImageFormat.Gif) ? ImageFormat.Gif : ImageFormat.Png;
            file.Type = format.ToString().ToLower();
            file.Id = Guid.NewGuid().ToString() + "." + file.Type;
            file.Height = image.Height;
            file.Width = image.Width;
            image.Save(Path.Combine(this.mCacheFolder, file.Id), format);
            this.mImages[file.Key] = file;
            return file.Key;
        }

        /// <summary>
        /// Returns null for an unknown key.
        /// </summary>
        public ImageFile GetImageFile(string key)
        {
            ImageFile file;
            return this.mImages.TryGetValue(key, out file) ? file : null;
        }

        /// <summary>
        /// Returns null for an unknown Id.
        /// </summary>
        public ImageFile GetImageFileById(string id)
        {
            foreach (ImageFile file in this.mImages.Values)
            {
                if (file.Id == id)
                {
                    return file;
                }
            }
            return null;
        }

        public string GetImagePath(string key)
        {
            return Path.Combine(this.mCacheFolder, this.mImages[key].Id);
        }

        public string[] GetAllImageKeys()
        {
            return new List<string>(this.mImages.Keys).ToArray();
        }

        public void RenameImage(string key, string name, string group)
        {
            ImageFile file = this.mImages[key];
            this.mImages.Remove(key);
            file.Name = name;
            file.Group = group;
            this.mImages[file.Key] = file;
        }

        public void Save(Manifest manifest)
        {
            foreach (ImageFile file in this.mImages.Values)
            {
                manifest.AddImage(file);
            }
        }

        public void Save(ZipFile zipFile)
        {
            foreach (ImageFile file in this.mImages.Values)
            {
                zipFile.AddFile(Path.Combine(this.mCacheFolder, file.Id), "images");
            }
        }

        /// <summary>
        /// Deletes the cache folder.
        /// </summary>
        public void Close()
        {
            if (Directory.Exists(this.mCacheFolder))
            {
                Directory.Delete(this.mCacheFolder, true);
            }
        }

        #endregion
    }
}
