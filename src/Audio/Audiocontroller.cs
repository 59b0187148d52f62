/*
 * Declares two enums: music tension levels and surface materials for sounds.
 */
namespace Audio
{
    public enum MusicTension { Calm, InVisibleArea, InFight } 
    
    public enum SoundMaterialType
    {
        None,
        Wood,
        Metal,
        Concrete,
    }
}
