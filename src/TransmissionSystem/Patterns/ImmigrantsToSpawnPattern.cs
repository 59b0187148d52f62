/*
 * Replaces every [[cacheImmigrantsCount]] token, in any letter case, with the spawner's last
 * cached immigrant count, which is read anew on each Replace call.
 */
using System.Text.RegularExpressions;
using DialogueSystem.Runtime.Core.Text.Patterns;
using Gameplay.Immigrants;

namespace TransmissionSystem.Patterns
{
    public class ImmigrantsToSpawnPattern : IPattern
    {
        private readonly ImmigrantsSpawner _immigrantsSpawner;
        private readonly Regex _regex = new Regex(@"\[\[cacheImmigrantsCount\]\]", RegexOptions.IgnoreCase);
        
        public ImmigrantsToSpawnPattern(ImmigrantsSpawner immigrantsSpawner)
        {
            _immigrantsSpawner = immigrantsSpawner;
        }
    
        public string Replace(string input)
        {
            return _regex.Replace(input, _immigrantsSpawner.LastCachedImmigrantsCount.ToString());
        }
    }
}
