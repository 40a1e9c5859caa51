/*
 * Loads an image from a URL into a UI Image and caches downloaded PNGs under
 * persistentDataPath/ImageCache, with each file named by the URL string's GetHashCode. The
 * singleton is created lazily, and Init makes sure the cache folder exists before any path is
 * used. SetAsyncImage starts one of two coroutines: if a cache file exists it reads that file,
 * otherwise it downloads the URL and can save the result. Both coroutines build a sprite from the
 * texture, assign it to the Image and to myWXPic, and then invoke the optional callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace PribeZa.UI
{
    public class AsyncImgLoader
    {
        /// <summary>
        /// Holds the sprite from the most recent load on either path, and each later load
        /// overwrites it.
        /// </summary>
        public Sprite myWXPic;

        private static AsyncImgLoader _instance;

        public static AsyncImgLoader GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// The first access constructs the instance and calls Init, so the cache directory exists
        /// before path is used.
        /// </summary>
        public static AsyncImgLoader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AsyncImgLoader();
                    _instance.Init();
                }
                return _instance;
            }
        }

        public bool Init()
        {
            if (!Directory.Exists(Application.persistentDataPath + "/ImageCache/"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/ImageCache/");
            }

            myWXPic = null;
            return true;
        }

        public void SetAsyncImage(string url, Image image, bool isSave = false, System.Action callback = null)
        {
            if (string.IsNullOrEmpty(url))
                return;

            // The cache file name is the URL's hash code in decimal with no extension; a hash of
            // 123 gives path + "123".
            if (!File.Exists(path+ url.GetHashCode()))
            {
                // The class is not a MonoBehaviour, so the coroutine runs on the Image component;
                // Unity stops it if that object is disabled or destroyed.
                image.StartCoroutine(DownloadImage(url, image, isSave, callback));
            }
            else
            {
                image.StartCoroutine(LoadLocalImage(url, image, callback));
            }
        }

        IEnumerator DownloadImage(string url, Image image, bool isSave, System.Action callback = null)
        {
            WWW www = new WWW(url);
            yield return www;
            // The texture and error are read before Dispose because the WWW object cannot be used
            // after it is disposed.
            Texture2D tex2d = www.texture;
            string error = www.error;
            www.Dispose();

            // Without isSave, or when the download failed, nothing is written, so the next call
            // downloads again.
            if (isSave && string.IsNullOrEmpty(error))
            {
                byte[] bytes = tex2d.EncodeToPNG();
                File.WriteAllBytes(path + url.GetHashCode(), bytes);
            }

            // The sprite covers the whole texture, and the (0,0) pivot puts its origin at the
            // bottom-left corner.
            Sprite sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0, 0));
            image.sprite = sprite;
            myWXPic = sprite;
            if (callback != null)
            {
                callback();
            }
        }

        IEnumerator LoadLocalImage(string url, Image image, System.Action callback = null)
        {
            string filePath = "file:///" + path + url.GetHashCode();
            WWW www = new WWW(filePath);
            yield return www;

            Texture2D texture = www.texture;
            www.Dispose();
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            image.sprite = sprite;
            myWXPic = sprite;
            if (callback != null)
            {
                callback();
            }
        }

        public string path
        {
            get
            {
                // The trailing slash lets callers append a file name directly.
                return Application.persistentDataPath + "/ImageCache/";
            }
        }
    }
}
