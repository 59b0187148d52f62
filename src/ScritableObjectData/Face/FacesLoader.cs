/*
 * Builds face entries from the JPG files under the portraits folder and all its subfolders,
 * deriving gender, race and age from each file's directory path. Only those three fields are set;
 * id and sprite keep their defaults.
 */
using System.Collections.Generic;
using System.IO;
using ScriptableObjectScripts;

namespace ScritableObjectData.Face
{
    public class FacesLoader
    {
        public static List<FaceData> Load()
        {
            var list = new List<FaceData>();

            var files = Directory.GetFiles("Assets/Textures/UI/Portraits/NewPortraits", "*.jpg", SearchOption.AllDirectories);
            foreach (var file in files)
                list.Add(LoadFace(file));

            return list;
        }

        private static FaceData LoadFace(string path)
        {
            var faceData = new FaceData();

            var fileName = GetPathWithoutFilename(path);
            faceData.SetGender(GetGender(fileName));
            faceData.SetRace(GetRace(fileName));
            faceData.SetAge(GetAge(fileName));
            
            return faceData;
        }

        /// <summary>
        /// Case-sensitive substring checks in the order Young, Adult, Old, defaulting to Adult; a
        /// path containing both "Young" and "Old" yields Young.
        /// </summary>
        private static Age GetAge(string fileName)
        {
            if (fileName.Contains("Young"))
                return Age.Young;
            if (fileName.Contains("Adult"))
                return Age.Adult;
            if (fileName.Contains("Old"))
                return Age.Old;
            
            return Age.Adult;
        }

        /// <summary>
        /// Checked in the order european, asian, afam; a path containing none of these yields
        /// Caucasian.
        /// </summary>
        private static HumanRace GetRace(string fileName)
        {
            if (fileName.Contains("european"))
                return HumanRace.Caucasian;
            if (fileName.Contains("asian"))
                return HumanRace.Asian;
            if (fileName.Contains("afam"))
                return HumanRace.AfroAmericans;
            
            return HumanRace.Caucasian;
        }

        /// <summary>
        /// Cuts at the last slash or backslash, whichever comes later, keeping the folder part:
        /// "Portraits/asian/Old/x.jpg" gives "Portraits/asian/Old".
        /// </summary>
        private static string GetPathWithoutFilename(string oldPath)
        {
            var pos1 = oldPath.LastIndexOf("/");
            var pos2 = oldPath.LastIndexOf("\\");
            var pos = pos1 > pos2 ? pos1 : pos2;
            var newPath = oldPath.Substring(0, pos);
            
            return newPath;
        }
        /// <summary>
        /// A path containing "female" counts as female; every other path, including one that names
        /// neither gender, counts as male.
        /// </summary>
        private static bool GetGender(string fileName)
        {
            return !fileName.Contains("female");
        }
    }
}
