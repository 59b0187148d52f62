/*
 * One save's name and its progress value, stored together.
 */
using System;

namespace Achievements
{
    [Serializable]
    public class SaveProgres
    {
        public string SaveName;
        public int Progress;
    }
}
