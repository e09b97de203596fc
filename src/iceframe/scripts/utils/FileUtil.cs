/*
 * Reads and writes text files in the app's persistent data folder, falling back to a source URL
 * when the file is not there yet. Source reads use WWW and block the caller in a busy loop until
 * the request finishes.
 */
using UnityEngine;
using System.Text;

using System.IO;

namespace IceEngine.Utils
{
    public sealed class FileUtil
    {
        private FileUtil() { }

        /// <summary>
        /// A jar:file URL into the application archive's assets folder, used when no path is given.
        /// </summary>
        public static readonly string DEFAULT_PATH = "jar:file://" + Application.dataPath + "!/assets/";

        #region public api


        /// <summary>
        /// 生成一个文本文件
        /// </summary>
        /// <param name="name"> 文件名 [abc.txt] </param>
        /// <param name="content"></param>
        /// <param name="path"></param>
        public static void CreateFile(string name, string content, string path = null)
        {
            path = (path == null ? DEFAULT_PATH : path);
            string targetDir = Application.persistentDataPath + "/";  // 可读写目录
            // An existing file is never overwritten. Otherwise non-null content is written
            // directly; with null content the file is copied byte for byte from path + name, and a
            // failed fetch only logs.
            if (!File.Exists(targetDir + name))
            {
                if (content != null) { File.WriteAllText(targetDir + name, content, Encoding.Default); return; }
                WWW webplayerFile = new WWW(path + name);
                while (!webplayerFile.isDone) { }
                if (!string.IsNullOrEmpty(webplayerFile.error))
                {
                    Debug.Log("Error unpacking " + path + name);
                    return;
                }
                File.WriteAllBytes(targetDir + name, webplayerFile.bytes);
            }
        }

        public static string ReadFile(string name, string path = null)
        {
            path = (path == null ? DEFAULT_PATH : path);
            string targetDir = Application.persistentDataPath + "/";  // 可读写目录
            // Prefers the copy in the persistent folder. When it is missing, reads path + name
            // through WWW and returns its text without saving it, or null if the fetch fails.
            if (!File.Exists(targetDir + name))
            {
                WWW webplayerFile = new WWW(path + name);
                while (!webplayerFile.isDone) { }
                if (!string.IsNullOrEmpty(webplayerFile.error))
                {
                    Debug.Log("Error unpacking " + path + name);
                    return null;
                }
                return Encoding.Default.GetString(webplayerFile.bytes);
            }
            return File.ReadAllText(targetDir + name, Encoding.Default);
        }

        public static void DeleteFile(string name, string path = null)
        {
            // Here a null path means the persistent folder itself, not DEFAULT_PATH.
            path = (path == null ? Application.persistentDataPath + "/" : path);
            File.Delete(path + name);
        }

        #endregion
    }
}
