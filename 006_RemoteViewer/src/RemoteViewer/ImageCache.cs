using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageViewer;

namespace SquadManagerRemoteViewer
{
    /*
     * Keeps the images the server sent, by their object id, so that they need not be transferred again.
     * The images can be stored to and loaded from a folder, files are named OBJECTID.PNG or .JPG
     */
    public class ImageCache : IImageCache
    {
        private Dictionary<string, Image> images = new Dictionary<string, Image>();

        public void addImage(string name, Image img)
        {
            lock (images)
            {
                // An image already kept under that name is replaced.
                images[name] = img;
            }
        }

        public bool hasImage(string name)
        {
            lock (images)
            {
                return images.ContainsKey(name);
            }
        }

        public Image getImage(string name)
        {
            Image img;
            lock (images)
            {
                // Leaves img null when the name is unknown.
                images.TryGetValue(name, out img);
            }
            return img;
        }

        // stores all images in the given folder, returns the number of images written
        public int storeAllImages(string path)
        {
            int numStored = 0;
            // The lock is held while all files are written, so addImage waits until storing ends.
            lock (images)
            {
                foreach (KeyValuePair<string, Image> entry in images)
                {
                    string fileName = entry.Key;
                    // Keys ending in .jpg or .jpeg are saved as JPEG. Any other key without .png
                    // gets .png appended, e.g. key "17" is written as "17.png".
                    string ext = Path.GetExtension(fileName).ToLower();
                    ImageFormat format = ImageFormat.Png;
                    if (ext == ".jpg" || ext == ".jpeg")
                    {
                        format = ImageFormat.Jpeg;
                    }
                    else if (ext != ".png")
                    {
                        fileName += ".png";
                    }

                    try
                    {
                        entry.Value.Save(Path.Combine(path, fileName), format);
                        numStored++;
                    }
                    catch (Exception)
                    {
                        // an image that can't be written is skipped
                    }
                }
            }
            return numStored;
        }

        // loads all .png and .jpg files of the given folder into the cache, returns the number of images read
        public int loadAllImages(string path)
        {
            int numLoaded = 0;
            // A missing folder throws here, because this call is outside the try.
            foreach (string file in Directory.GetFiles(path))
            {
                string ext = Path.GetExtension(file).ToLower();
                if (ext != ".png" && ext != ".jpg" && ext != ".jpeg")
                {
                    continue;
                }

                try
                {
                    // read from memory, so that the file isn't kept locked
                    Image img = Image.FromStream(new MemoryStream(File.ReadAllBytes(file)));
                    addImage(Path.GetFileName(file), img);
                    // A PNG is also kept under its name without extension, so "17.png" is found
                    // again as "17". JPEG files are kept only under their full name.
                    if (ext == ".png")
                    {
                        // an object id without extension is stored as OBJECTID.png
                        addImage(Path.GetFileNameWithoutExtension(file), img);
                    }
                    // Counts files, not cache entries. A PNG adds two entries but counts once.
                    numLoaded++;
                }
                catch (Exception)
                {
                    // not a readable image, skip it
                }
            }
            return numLoaded;
        }
    }
}
